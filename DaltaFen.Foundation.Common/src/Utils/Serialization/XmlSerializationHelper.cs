/*
 * Round-trips objects as XML strings with an XmlSerializer for T; a new serializer is built on
 * each call, and the cast to T follows deserialization.
 */
using System.IO;
using System.Xml.Serialization;

namespace DaltaFen.Foundation.Common.Utils.Serialization
{
    public static class XmlSerializationHelper
    {
        public static string XmlSerialize<T>(T obj)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, obj);
                return writer.ToString();
            }
        }

        public static T XmlDeserialize<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
