/*
 * Deserializes the XML of a configuration section into an instance of T with XmlSerializer. It is
 * used either as a section handler that the configuration system calls, or directly on the raw XML
 * of a section through ReadFrom.
 */
using System;
using System.IO;
using System.Configuration;
using System.Xml;
using System.Xml.Serialization;

namespace DaltaFen.Foundation.Common.Infrastructure.Configuration
{
    /// <summary>
    /// Альтернативный загрузчик секций конфигурационных файлов
    /// </summary>
    internal class ConfigSectionHandler<T> : IConfigurationSectionHandler
    {
        public object Create(object parent, object configContext, XmlNode section)
        {
            return Deserialize(section);
        }

        public static T ReadFrom(string xml)
        {
            return Deserialize(new XmlDocument().ReadNode(XmlReader.Create(new StringReader(xml))));
        }

        private static T Deserialize(XmlNode section)
        {
            var type = typeof (T);

            // The XML type name of T is overridden with the element's own name, so that a section
            // element such as <Alerts> is accepted as the root even when the class T has a
            // different name.
            XmlAttributeOverrides typeToXmlMapping = GetTypeToXmlMapping(type, section.Name);

            var xmlSerializer = new XmlSerializer(type, typeToXmlMapping);
            return (T)xmlSerializer.Deserialize(new XmlNodeReader(section));
        }

        private static XmlAttributeOverrides GetTypeToXmlMapping(Type type, string xmlTypeName)
        {
            var overrides = new XmlAttributeOverrides();
            // Only an XmlType override is added, so member mappings and other attributes declared
            // on T stay in effect.
            var attributes = new XmlAttributes { XmlType = new XmlTypeAttribute(xmlTypeName) };
            overrides.Add(type, attributes);
            return overrides;
        }
    }
}
