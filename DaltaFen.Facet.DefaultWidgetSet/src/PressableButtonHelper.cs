/*
 * Lets tests press keypad keys by code: GetButton finds a key in a NumPad's view by name, and the
 * Perform methods reach the inner Button of a PressableButton to raise its click or run its
 * command.
 */
using System.Windows;
using System.Windows.Controls;
using DaltaFen.Facet.Shared.Utils;

namespace DaltaFen.Facet.DefaultWidgetSet
{
    public static class PressableButtonHelper
    {
        public static PressableButton GetButton(this NumPad numPad, string name)
        {
            return TreeHelper.FindChild<PressableButton>((Grid)((NumPadView)numPad.Control).Content, name);
        }
        public static void PerformClick(this PressableButton pb)
        {
            // Raising ClickEvent on the inner button named "btn" runs its Click handlers as a real
            // press would.
            System.Windows.Controls.Button button = TreeHelper.FindChild<System.Windows.Controls.Button>((Grid)pb.Content, "btn");
            button.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Button.ClickEvent));
        }
        public static void PerformCommand(this PressableButton pb)
        {
            System.Windows.Controls.Button button = TreeHelper.FindChild<System.Windows.Controls.Button>((Grid)pb.Content, "btn");
            button.Command.Execute(null);
        }
        public static void PerformCommand2(this PressableButton pb)
        {
            System.Windows.Controls.Button button = TreeHelper.FindChild<System.Windows.Controls.Button>((Grid)pb.Content, "btn2");
            button.Command.Execute(null);
        }
    }
}
