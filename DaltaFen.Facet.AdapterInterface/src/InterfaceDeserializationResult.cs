/*
 * Two result shapes for interface deserialization. InterfaceDeserializationResult carries built
 * widgets and a StyleSource, as IInterfaceBuilder returns and ConventionalAdapterBase.Initialize
 * consumes; the extended result holds DeserializedWidget and DeserializedStyles, which also keep
 * the XML each part came from.
 */
namespace DaltaFen.Facet.AdapterInterface
{
    using DaltaFen.Facet.WidgetInterface;

    public class InterfaceDeserializationExtendedResult
    {
        public DeserializedWidget[] Widgets
        {
            get;
            private set;
        }

        public DeserializedStyles Styles
        {
            get;
            private set;
        }

        public InterfaceDeserializationExtendedResult(DeserializedWidget[] widgets, DeserializedStyles styles)
        {
            this.Widgets = widgets;
            this.Styles = styles;
        }
    }

    public class InterfaceDeserializationResult
    {
        public IWidget[] Widgets
        {
            get; 
            private set;
        }

        public StyleSource StyleSource
        {
            get; 
            private set;
        }

        /// <summary>
        /// The array is kept as given, and ConventionalAdapterBase uses positions in it as screen
        /// indices.
        /// </summary>
        public InterfaceDeserializationResult(IWidget[] widgets, StyleSource styleSource)
        {
            this.Widgets = widgets;
            this.StyleSource = styleSource;
        }
    }
}
