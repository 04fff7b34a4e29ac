/*
 * Helpers over XmlDocument: parse a string, list only the element children of a node, select one
 * element by XPath, and append a new child element.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace DaltaFen.Foundation.Common.Utils
{
    public static class XmlHelper
    {
        public static XmlDocument ToXmlDocument(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            return document;
        }

        public static IEnumerable<XmlElement> GetElements(this XmlNode node)
        {
            return node.ChildNodes.OfType<XmlElement>();
        }

        public static XmlElement SelectSingleElement(this XmlNode node, string xpath)
        {
            // A match that is not an element, such as an attribute, gives null, just as no match
            // does.
            return node.SelectSingleNode(xpath) as XmlElement;
        }

        public static XmlElement AddElement(this XmlNode parent, string name)
        {
            // An XmlDocument has a null OwnerDocument, so the document itself then creates the
            // element.
            var document = parent as XmlDocument ?? parent.OwnerDocument;
            return (XmlElement)parent.AppendChild(document.CreateElement(name));
        }
    }
}
