/*
 * Turns objects into DataContractSerializer XML strings and back, with T as the declared root type
 * on both sides.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace DaltaFen.Foundation.Common.Utils.Serialization
{
    public static class DataContractSerializationHelper
    {
        public static string DataContractSerialize<T>(T obj)
        {
            using (var writer = new StringWriter())
            {
                using (var xmlWriter = XmlWriter.Create(writer))
                {
                    // The XmlWriter is disposed before the StringWriter is read, which flushes its
                    // buffered output; reading inside the inner using could return incomplete XML.
                    new DataContractSerializer(typeof(T)).WriteObject(xmlWriter, obj);
                }
                return writer.ToString();
            }
        }

        public static T DataContractDeserialize<T>(string xml)
        {
            using (var reader = XmlReader.Create(new StringReader(xml)))
            {
                return (T)new DataContractSerializer(typeof(T)).ReadObject(reader);
            }
        }
    }
}
