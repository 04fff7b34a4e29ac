/*
 * Contract for writing one whole StorageData snapshot and reading it back.
 */
namespace DaltaFen.Foundation.Common.Storage
{
    public interface ISerializer<TObject>
    {
        void Serialize(StorageData<TObject> storageData);
        StorageData<TObject> Deserialize();
    }
}
