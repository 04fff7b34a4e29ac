/*
 * Exposes a settable Cancel flag for a view-closing event.
 */
namespace DaltaFen.Foundation.Presentation.WinForms
{
    public interface IViewClosingEventData
    {
        bool Cancel { get; set; }
    }
}
