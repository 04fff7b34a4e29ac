/*
 * Plugs byte-based read and write callbacks into the base file serializer, which owns the
 * temporary-file swap, the lock and error wrapping; the callbacks are static so they can be passed
 * to the base constructor.
 */
using DaltaFen.Foundation.Common.Infrastructure;
using DaltaFen.Foundation.Common.Utils.Serialization;

namespace DaltaFen.Foundation.Common.Storage
{
    public class BinarySerializer<TObject> : FileSerializer<StorageData<TObject>>, ISerializer<TObject>
    {
        public BinarySerializer(string fileName)
            : base(fileName, DoSerialize, DoDeserialize)
        {
        }

        private static StorageData<TObject> DoDeserialize(IFileSystem fs, string fileName)
        {
            return BinarySerializationHelper.Deserialize<StorageData<TObject>>(fs.ReadAllBytes(fileName));
        }

        /// <summary>
        /// The base class passes its temporary path here, not the final file name.
        /// </summary>
        private static void DoSerialize(IFileSystem fs, string fileName, StorageData<TObject> data)
        {
            fs.WriteAllBytes(fileName, BinarySerializationHelper.Serialize(data));
        }
    }
}
