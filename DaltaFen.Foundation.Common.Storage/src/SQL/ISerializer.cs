/*
 * Converts an object of any type to a string and back.
 */
namespace DaltaFen.Foundation.Common.Storage.SQL
{
    public interface ISerializer
    {
        string Serialize<T>(T @object);
        T Deserialize<T>(string data);
    }
}
