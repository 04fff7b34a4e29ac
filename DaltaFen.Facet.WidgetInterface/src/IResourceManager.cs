/*
 * Contract for loading typed resources by file name, checking that they exist and clearing a
 * cache.
 */
namespace DaltaFen.Facet.WidgetInterface
{
    public interface IResourceManager
    {
        T GetResource<T>(string fileName) where T : IResource;
        bool IsExists<T>(string fileName) where T : IResource;
        void ClearCache();
    }
}
