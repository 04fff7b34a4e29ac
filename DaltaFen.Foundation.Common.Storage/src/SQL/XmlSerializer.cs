/*
 * Implements the SQL storage serializer contract by passing each call to XmlSerializationHelper,
 * for any type.
 */
using DaltaFen.Foundation.Common.Utils.Serialization;

namespace DaltaFen.Foundation.Common.Storage.SQL
{
    public class XmlSerializer : ISerializer
    {
        public string Serialize<T>(T @object)
        {
            return XmlSerializationHelper.XmlSerialize(@object);
        }

        public T Deserialize<T>(string data)
        {
            return XmlSerializationHelper.XmlDeserialize<T>(data);
        }
    }
}
