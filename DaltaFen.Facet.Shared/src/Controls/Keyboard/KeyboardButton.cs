/*
 * A Button subtype that carries three image brushes, for the normal, disabled and pressed looks,
 * as dependency properties, so styles, templates and bindings can set and read them like any other
 * WPF property. All three default to null.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace DaltaFen.Facet.Shared.Controls.Keyboard
{
    public class KeyboardButton : Button
    {

        /// <summary>
        /// Registered separately on KeyboardButton rather than through AddOwner, so this is a
        /// different property from KeyboardView's inheritable NormalImage; a value set on the
        /// keyboard does not flow here unless something binds it.
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty = DependencyProperty.Register("NormalImage", typeof(ImageBrush), typeof(KeyboardButton),
                                                                                               new FrameworkPropertyMetadata(null));
        public ImageBrush NormalImage
        {
            get { return (ImageBrush)GetValue(NormalImageProperty); }
            set { SetValue(NormalImageProperty, value); }
        }

        public static readonly DependencyProperty DisabledImageProperty = DependencyProperty.Register("DisabledImage", typeof(ImageBrush), typeof(KeyboardButton),
                                                                                               new FrameworkPropertyMetadata(null));
        public ImageBrush DisabledImage
        {
            get { return (ImageBrush)GetValue(DisabledImageProperty); }
            set { SetValue(DisabledImageProperty, value); }
        }

        public static readonly DependencyProperty PressedImageProperty = DependencyProperty.Register("PressedImage", typeof(ImageBrush), typeof(KeyboardButton),
                                                                                       new FrameworkPropertyMetadata(null));
        public ImageBrush PressedImage
        {
            get { return (ImageBrush)GetValue(PressedImageProperty); }
            set { SetValue(PressedImageProperty, value); }
        }
    }
}
