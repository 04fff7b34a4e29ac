/*
 * Reports and sets whether the application shell stays topmost.
 */
namespace DaltaFen.Facet.AdapterInterface
{
    public interface IAppShell
    {
        bool IsTopmost
        {
            get;
        }

        void SetTopmost(bool value);
    }
}
