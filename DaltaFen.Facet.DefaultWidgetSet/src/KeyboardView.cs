using System.Windows.Controls;

namespace DaltaFen.Facet.DefaultWidgetSet
{
    /// <summary>
    /// Shows the keys of the current layout; KeysMap has already put each at its Canvas position.
    /// </summary>
    public class KeyboardView : Canvas
    {
        public void UpdateButtons(KeyboardButtonViewModel[] buttons)
        {
            Children.Clear();
            foreach (var button in buttons)
            {
                Children.Add(button.Button);
            }
        }
    }
}
