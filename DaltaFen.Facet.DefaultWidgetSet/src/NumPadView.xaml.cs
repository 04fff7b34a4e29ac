/*
 * Wires the twelve keypad buttons declared in the XAML grid to the view's three events and gives
 * them one look. The constructor passes each button through AssignButtonToSymbol, which renames it
 * "btn" plus its symbol, sets caption and font, and hooks its Clicked. SetImages and Set later
 * find buttons among the root Grid's children, so they rely on that naming and on Content being
 * the Grid.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DaltaFen.Facet.DefaultWidgetSet
{
    /// <summary>
    /// NumPadView.xaml の相互作用ロジック
    /// </summary>
    public partial class NumPadView : UserControl
    {

        /// <summary>
        /// Each event starts with an empty handler, so the lambdas can raise it without a null
        /// check when the host has not subscribed.
        /// </summary>
        public event Action<string> SymbolClicked = delegate { };
        public event Action ClearClicked = delegate { };
        public event Action BackspaceClicked = delegate { };

        public NumPadView()
        {
            InitializeComponent();

            AssignButtonToSymbol(btn1, "1");
            AssignButtonToSymbol(btn2, "2");
            AssignButtonToSymbol(btn3, "3");
            AssignButtonToSymbol(btn4, "4");
            AssignButtonToSymbol(btn5, "5");
            AssignButtonToSymbol(btn6, "6");
            AssignButtonToSymbol(btn7, "7");
            AssignButtonToSymbol(btn8, "8");
            AssignButtonToSymbol(btn9, "9");
            // Clear and Backspace keep their XAML names ("btnClear", "btnBackspace") after
            // renaming, show "C" and "<", and raise their own events instead of SymbolClicked.
            AssignButtonToSymbol(btnClear, "Clear", "C", () => ClearClicked());
            AssignButtonToSymbol(btn0, "0");
            AssignButtonToSymbol(btnBackspace, "Backspace", "<", () => BackspaceClicked());
        }

        private void AssignButtonToSymbol(PressableButton button, string symbol)
        {
            // The lambda captures symbol, so btn7 shows "7" and reports "7".
            AssignButtonToSymbol(button, symbol, symbol, () => SymbolClicked(symbol));
        }
        private void AssignButtonToSymbol(PressableButton button, string symbol, string text, Action action)
        {
            button.Name = "btn" + symbol;
            button.Text = text;
            button.Foreground = new SolidColorBrush(Colors.Black).FreezeIt();
            button.FontSize = 40;
            button.FontFamily = new System.Windows.Media.FontFamily("Tahoma");
            button.FontStyle = System.Windows.FontStyles.Normal;
            button.FontWeight = System.Windows.FontWeights.Medium;
            button.Clicked += action;
        }
        public void SetImages(string symbol, ImageSource normalImage, ImageSource pressedImage, ImageSource disabledImage)
        {
            string buttonName = "btn" + symbol;
            // The symbol "Clear" gives "btnClear"; SingleOrDefault throws if two buttons share a
            // name.
            PressableButton target = ((Grid)Content).Children.OfType<PressableButton>().SingleOrDefault(x => x.Name == buttonName);
            if (target == null) throw new ArgumentException("Button for symbol [" + symbol + "] not found");
            target.NormalImage = normalImage;
            target.PressedImage = pressedImage;
            target.DisabledImage = disabledImage;
        }
        public void Set(Action<PressableButton> action)
        {
            foreach (PressableButton pb in ((Grid)Content).Children.OfType<PressableButton>())
            {
                action(pb);
            }
        }

    }
    public static class ObjectExtensions
    {
        public static bool HasDefaultValue(this object o)
        {
            // A boxed int 0 equals Activator.CreateInstance(typeof(int)), which is 0, so it counts
            // as default; for reference types the default is null.
            return o.IsNull() || o.Equals(GetDefaultValue(o.GetType()));
        }
        public static object GetDefaultValue(this Type t)
        {
            if (t.IsValueType)
            {
                return Activator.CreateInstance(t);
            }
            return null;
        }
    }
}
