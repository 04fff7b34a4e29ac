/*
 * Shortcuts for showing a widget without naming a level.
 */
namespace DaltaFen.Facet.AdapterInterface
{
    using System.Windows;
    using DaltaFen.Facet.WidgetInterface;

    public static class RootFrameExtensions
    {
        /// <summary>
        /// Never assigned, so it keeps the default value 0.
        /// </summary>
        public static readonly int DefaultZOrder;

        public static void ShowWidget(
            this IRootFrame rootFrame, 
            IWidget widget)
        {
            // A null literal cannot convert to int, so this call binds to the int? overload.
            rootFrame.ShowWidget(widget, null);
        }

        public static void ShowWidgetUnsync(
            this IRootFrame rootFrame,
            IWidget widget)
        {
            rootFrame.ShowWidgetUnsync(widget, null);
        }

        public static void ShowWidget(
            this IRootFrame rootFrame,
            FrameworkElement widget)
        {
            // IRootFrame has only an int overload for FrameworkElement, so the default level 0 is
            // passed explicitly.
            rootFrame.ShowWidget(widget, DefaultZOrder);
        }
    }
}
