/*
 * Widget contract for clickable elements: a Click event carrying an object, and an Enabled switch.
 */
using System;

namespace DaltaFen.Facet.WidgetInterface
{
    public interface IClickable : IWidget, IDisposable
    {
        event Action<object> Click;

        bool Enabled { get; set; }
    }
}
