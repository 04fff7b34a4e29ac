/*
 * The keypad widget: passes the keys of a NumPadView on as an input source. While InputEnabled is
 * false, digit keys are dropped; Clear and Backspace still pass.
 */
using System;
using DaltaFen.Facet.WidgetInterface;

namespace DaltaFen.Facet.DefaultWidgetSet
{
    public class NumPad : WidgetBase<NumPadView>, IInputSource
    {
        public event Action BackspaceClicked = delegate { };
        public event Action ClearClicked = delegate { };
        public event Action<string> SymbolClicked = delegate { };

        public NumPad(IWidgetRepository repository, string name)
            : base(name, new NumPadView { Name = name })
        {
            InputEnabled = true;
            WidgetControl.BackspaceClicked += () => BackspaceClicked();
            WidgetControl.ClearClicked += () => ClearClicked();
            WidgetControl.SymbolClicked += symbol =>
            {
                if (InputEnabled)
                {
                    SymbolClicked(symbol);
                }
            };
        }

        public bool InputEnabled { get; set; }
    }
}
