/*
 * Pairs a built StyleSource with the XML element it was built from, so both the result and its
 * source stay available; both are fixed at construction.
 */
namespace DaltaFen.Facet.AdapterInterface
{
    using System.Xml;
    using DaltaFen.Facet.WidgetInterface;

    public class DeserializedStyles
    {
        public StyleSource Styles
        {
            get; 
            private set;
        }

        public XmlElement StylesSource
        {
            get; 
            private set;
        }

        public DeserializedStyles(StyleSource styles, XmlElement stylesSource)
        {
            this.StylesSource = stylesSource;
            this.Styles = styles;
        }
    }
}
