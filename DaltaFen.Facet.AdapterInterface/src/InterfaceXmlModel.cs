namespace DaltaFen.Facet.AdapterInterface
{
    using System;
    using System.Linq;
    using System.Xml;
    using DaltaFen.Facet.WidgetInterface;
    using DaltaFen.Foundation.Common.Utils;

    public class InterfaceXmlModel
    {
        public static readonly string InterfaceTagName = "interface";
        public static readonly string StylesTagName = "styles";
        public static readonly string WidgetCollectionTagName = "widgets";

        public static InterfaceXmlModel ParseInterfacetXml(XmlElement interfaceNode)
        {
            try
            {
                // The name is used as a relative XPath, matching the first direct child named
                // styles; if there is none, StylesSection is null.
                var stylesSection = interfaceNode.SelectSingleNode(StylesTagName) as XmlElement;
                var widgetCollection = interfaceNode.SelectSingleElement(WidgetCollectionTagName);

                if (widgetCollection.IsNotNull())
                {
                    return new InterfaceXmlModel(stylesSection, widgetCollection.GetElements().ToArray());
                }

                return new InterfaceXmlModel(stylesSection, new XmlElement[0]);
            }
            catch (Exception exc)
            {
                // Every failure, including one from the helper extensions, surfaces as
                // InterfaceFileParsingException with the original as its inner exception.
                throw new InterfaceFileParsingException("Ошибка разбора интерфейсного файла", exc);
            }
        }

        public XmlElement StylesSection
        {
            get;
            private set;
        }

        public XmlElement[] Widgets
        {
            get;
            private set;
        }

        public InterfaceXmlModel(XmlElement stylesSection, XmlElement[] widgets)
        {
            this.Widgets = widgets;
            this.StylesSection = stylesSection;
        }
    
        /// <summary>
        /// Builds a new document, so the model's elements, which belong to other documents, are
        /// copied rather than moved.
        /// </summary>
        public XmlDocument ToDocument()
        {
            var document = new XmlDocument();
            var interfaceNode = document.AddElement(InterfaceTagName);

            if (this.StylesSection.IsNotNull())
            {
                // ImportNode with deep set to true copies the whole subtree into this document;
                // XmlDocument will not append a node owned by another document.
                var importedStylesNode = document.ImportNode(StylesSection, true);
                interfaceNode.AppendChild(importedStylesNode);
            }

            // The widgets element is always written, even when Widgets is empty.
            var widgetCollection = interfaceNode.AddElement(WidgetCollectionTagName);

            foreach (var widget in this.Widgets)
            {
                var importedNode = document.ImportNode(widget, true);
                widgetCollection.AppendChild(importedNode);
            }

            return document;
        }
    }
}
