/*
 * Shows a notification made of a header and a message.
 */
namespace DaltaFen.Facet.AdapterInterface
{
    public interface INotifier
    {
        void ShowNotification(string header, string message);
    }
}
