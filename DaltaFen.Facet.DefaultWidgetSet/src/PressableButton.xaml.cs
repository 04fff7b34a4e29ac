/*
 * A button drawn from images. The inner button btn shows NormalImage, PressedImage while pressed
 * and DisabledImage while disabled, with LogoImage on top; a click on it raises Clicked. btn2 lays
 * Text over the images (TextOverImages) and lets clicks through to btn. Both run Command. Font and
 * Foreground come from this control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DaltaFen.Facet.DefaultWidgetSet
{
    public partial class PressableButton : UserControl
    {
        /// <summary>
        /// Each property goes through Register below, which takes its type from the type argument
        /// and its default from the given value, so the images, Text, decorations and Command stay
        /// null until the markup or a caller sets them.
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty = Register<ImageSource>("NormalImage", null);
        public static readonly DependencyProperty PressedImageProperty = Register<ImageSource>("PressedImage", null);
        public static readonly DependencyProperty DisabledImageProperty = Register<ImageSource>("DisabledImage", null);
        public static readonly DependencyProperty LogoImageProperty = Register<ImageSource>("LogoImage", null);
        public static readonly DependencyProperty TextProperty = Register<string>("Text", null);
        /// <summary>
        /// The type of this property is inferred from the Visibility argument, and its Visible
        /// default keeps the text layer shown unless a caller collapses it.
        /// </summary>
        public static readonly DependencyProperty TextOverImagesProperty = Register("TextOverImages", Visibility.Visible);
        public static readonly DependencyProperty TextDecorationsProperty = Register<TextDecorationCollection>("TextDecorations", null);
        public static readonly DependencyProperty CommandProperty = Register<ICommand>("Command", null);

        /// <summary>
        /// Starting with an empty handler lets OnClick raise the event without a null check.
        /// </summary>
        public event Action Clicked = delegate { };

        public PressableButton()
        {
            // InitializeComponent must run first so that Content holds the Grid built from the
            // markup; the cast throws if the root is anything else, and the DataContext lets
            // bindings inside the Grid read this control's properties.
            InitializeComponent();
            ((Grid)Content).DataContext = this;
        }

        public ImageSource NormalImage
        {
            get { return (ImageSource)GetValue(NormalImageProperty); }
            set { SetValue(NormalImageProperty, value); }
        }

        public ImageSource PressedImage
        {
            get { return (ImageSource)GetValue(PressedImageProperty); }
            set { SetValue(PressedImageProperty, value); }
        }

        public ImageSource DisabledImage
        {
            get { return (ImageSource)GetValue(DisabledImageProperty); }
            set { SetValue(DisabledImageProperty, value); }
        }

        public ImageSource LogoImage
        {
            get { return (ImageSource)GetValue(LogoImageProperty); }
            set { SetValue(LogoImageProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Visibility TextOverImages
        {
            get { return (Visibility)GetValue(TextOverImagesProperty); }
            set { SetValue(TextOverImagesProperty, value); }
        }

        public TextDecorationCollection TextDecorations
        {
            get { return (TextDecorationCollection)GetValue(TextDecorationsProperty); }
            set { SetValue(TextDecorationsProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Registers a dependency property owned by PressableButton, with TValue as its property
        /// type; WPF throws if the same name is registered twice for the same owner.
        /// </summary>
        private static DependencyProperty Register<TValue>(string name, TValue defaultValue)
        {
            return DependencyProperty.Register(name, typeof(TValue), typeof(PressableButton), new PropertyMetadata(defaultValue));
        }

        /// <summary>
        /// The sender and event arguments are not passed on; subscribers only learn that a click
        /// happened.
        /// </summary>
        private void OnClick(object sender, RoutedEventArgs e)
        {
            Clicked();
        }
    }
}
