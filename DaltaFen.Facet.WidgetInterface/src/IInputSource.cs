/*
 * Input widget that raises backspace, clear and symbol events and can switch input on or off;
 * InputSourceController consumes it.
 */
using System;

namespace DaltaFen.Facet.WidgetInterface
{
    public interface IInputSource : IWidget, IDisposable
    {
        event Action BackspaceClicked;
        event Action ClearClicked;
        event Action<string> SymbolClicked;

        bool InputEnabled { get; set; }
    }
}
