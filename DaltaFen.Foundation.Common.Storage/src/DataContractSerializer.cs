/*
 * Plugs text-based data-contract read and write callbacks into the base file serializer, which
 * owns the temporary-file swap, the lock and error wrapping.
 */
using DaltaFen.Foundation.Common.Infrastructure;
using DaltaFen.Foundation.Common.Utils.Serialization;

namespace DaltaFen.Foundation.Common.Storage
{
    public class DataContractSerializer<TObject> : FileSerializer<StorageData<TObject>>, ISerializer<TObject>
    {
        public DataContractSerializer(string fileName)
            : base(fileName, DoSerialize, DoDeserialize)
        {
        }

        private static StorageData<TObject> DoDeserialize(IFileSystem fs, string fileName)
        {
            // Only reached when the main file exists, since the base class returns a new empty
            // container otherwise.
            return DataContractSerializationHelper.DataContractDeserialize<StorageData<TObject>>(fs.ReadAllText(fileName));
        }

        /// <summary>
        /// Writes to the temporary path given by the base class, not the final file.
        /// </summary>
        private static void DoSerialize(IFileSystem fs, string fileName, StorageData<TObject> data)
        {
            fs.WriteAllText(fileName, DataContractSerializationHelper.DataContractSerialize(data));
        }
    }
}
