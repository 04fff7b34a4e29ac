/*
 * Implements the SQL storage serializer contract by passing each call straight to
 * DataContractSerializationHelper, for objects of any type.
 */
using DaltaFen.Foundation.Common.Utils.Serialization;

namespace DaltaFen.Foundation.Common.Storage.SQL
{
    public class DataContractSerializer : ISerializer
    {
        public string Serialize<T>(T @object)
        {
            return DataContractSerializationHelper.DataContractSerialize(@object);
        }

        public T Deserialize<T>(string data)
        {
            return DataContractSerializationHelper.DataContractDeserialize<T>(data);
        }
    }
}
