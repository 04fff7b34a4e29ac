/*
 * Immutable description of one on-screen key: its name, position, size, three image brushes and
 * the command run on click, all fixed at construction through private setters.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;

namespace DaltaFen.Facet.Shared.Controls.Keyboard
{
    /// <summary>
    /// Describes single button of a virtual keyboard
    /// </summary>
    public class ScreenKeyboardButtonViewModel
    {
        public string Name { get; private set; }
        public double Height { get; private set; }
        public double Width { get; private set; }
        public Point Location { get; private set; }
        public ImageBrush NormalImage { get; private set; }
        public ImageBrush PressedImage { get; private set; }
        public ImageBrush DisabledImage { get; private set; }
        public ICommand OnClick { get; private set; }

        /// <summary>
        /// Size is split into Width and Height, so a 60×40 Size gives Width 60 and Height 40; no
        /// argument is checked, so null brushes or a null command are stored as given.
        /// </summary>
        public ScreenKeyboardButtonViewModel(string name, Point location, Size size, ImageBrush normalImage, ImageBrush pressedImage, ICommand onClick)
        {
            Name = name;
            Location = location;
            Width = size.Width;
            Height = size.Height;
            NormalImage = normalImage;
            PressedImage = pressedImage;
            OnClick = onClick;
            DisabledImage = pressedImage;
        }
    }
}
