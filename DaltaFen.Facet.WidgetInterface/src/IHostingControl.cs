/*
 * Contract for a WPF container that lists its FrameworkElement children, adds them with a z-order,
 * removes them and reports whether one is shown.
 */
using System.Collections.Generic;
using System.Windows;

namespace DaltaFen.Facet.WidgetInterface
{
    public interface IHostingControl
    {
        IEnumerable<FrameworkElement> GetChildren();
        void AddChild(FrameworkElement control, int zOrder);
        void RemoveChild(FrameworkElement control);
        bool IsShown(FrameworkElement widget);
    }
}
