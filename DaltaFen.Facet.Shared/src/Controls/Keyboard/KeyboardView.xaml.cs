/*
 * Hosts an on-screen keyboard whose buttons come from a swappable list of
 * ScreenKeyboardButtonViewModel items, and routes each key press to one of three commands supplied
 * by the host. ChangeLayout refills the Buttons collection in place, and the lbButtons element
 * sees that collection through its DataContext. OnKeyPressed sorts a symbol into clear, backspace
 * or an ordinary key and runs the matching command. Three inheritable attached image properties
 * let one setting on the keyboard reach elements below it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;
using DaltaFen.Facet.Shared.Infrastructure;
using DaltaFen.Facet.Shared.Utils;

namespace DaltaFen.Facet.Shared.Controls.Keyboard
{
    /// <summary>
    /// A keybord control.
    /// </summary>
    public partial class KeyboardView : UserControl
    {
        /// <summary>
        /// OnKeyPressed compares symbols to this with ordinal, case-sensitive equality, so only the
        /// exact text "Clear" reaches ClearPressed; "clear" counts as an ordinary key.
        /// </summary>
        public static readonly string ClearSymbol = "Clear";

        public static readonly string BackspaceSymbol = "Backspace";

        /// <summary>
        /// Marked Inherits, so a brush set on the KeyboardView is visible from every descendant
        /// element in the tree that has no value of its own; SetNormalImage and GetNormalImage are
        /// the accessors XAML uses for the attached form.
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty = DependencyProperty.RegisterAttached("NormalImage", typeof(ImageBrush), typeof(KeyboardView),
                                                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
        public static void SetNormalImage(UIElement element, ImageBrush value)
        {
            element.SetValue(NormalImageProperty, value);
        }
        public static ImageBrush GetNormalImage(UIElement element)
        {
            return (ImageBrush)element.GetValue(NormalImageProperty);
        }

        public static readonly DependencyProperty DisabledImageProperty = DependencyProperty.RegisterAttached("DisabledImage", typeof(ImageBrush), typeof(KeyboardView),
                                                                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
        public static void SetDisabledImage(UIElement element, ImageBrush value)
        {
            element.SetValue(DisabledImageProperty, value);
        }
        public static ImageBrush GetDisabledImage(UIElement element)
        {
            return (ImageBrush)element.GetValue(DisabledImageProperty);
        }

        public static readonly DependencyProperty PressedImageProperty = DependencyProperty.RegisterAttached("PressedImage", typeof(ImageBrush), typeof(KeyboardView),
                                                               new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
        public static void SetPressedImage(UIElement element, ImageBrush value)
        {
            element.SetValue(PressedImageProperty, value);
        }
        public static ImageBrush GetPressedImage(UIElement element)
        {
            return (ImageBrush)element.GetValue(PressedImageProperty);
        }

        #region Commands

        public static readonly DependencyProperty KeyPressedProperty = DependencyProperty.Register(
                    "KeyPressed", typeof(ICommand), typeof(KeyboardView), new PropertyMetadata(null));

        /// <summary>
        /// Invokes when a non-special key is pressed. The command should have string parameter.
        /// </summary>
        public ICommand KeyPressed
        {
            get { return (ICommand)GetValue(KeyPressedProperty); }
            set { SetValue(KeyPressedProperty, value); }
        }

        public static readonly DependencyProperty ClearPressedProperty = DependencyProperty.Register(
                    "ClearPressed", typeof(ICommand), typeof(KeyboardView), new PropertyMetadata(null));

        /// <summary>
        /// Invokes when 'clear' button is pressed. No parameter for the command.
        /// </summary>
        public ICommand ClearPressed
        {
            get { return (ICommand)GetValue(ClearPressedProperty); }
            set { SetValue(ClearPressedProperty, value); }
        }

        public static readonly DependencyProperty BackspacePressedProperty = DependencyProperty.Register(
                    "BackspacePressed", typeof(ICommand), typeof(KeyboardView), new PropertyMetadata(null));

        /// <summary>
        /// Invokes when 'backspace' button is pressed. No parameter for the command.
        /// </summary>
        public ICommand BackspacePressed
        {
            get { return (ICommand)GetValue(BackspacePressedProperty); }
            set { SetValue(BackspacePressedProperty, value); }
        }

        #endregion

        /// <summary>
        /// Kept as one instance for the control's lifetime: the setter is private and lbButtons
        /// holds this object as its DataContext, so layouts change its contents rather than replace
        /// it.
        /// </summary>
        public ObservableCollection<ScreenKeyboardButtonViewModel> Buttons { get; private set; }

        public KeyboardView()
        {
            // InitializeComponent runs first so that lbButtons exists before its DataContext is
            // set below.
            InitializeComponent();
            Buttons = new ObservableCollection<ScreenKeyboardButtonViewModel>();
            lbButtons.DataContext = Buttons;
        }


        public void OnKeyPressed(string symbol)
        {
            // The symbol itself is the command parameter in all three branches, including clear
            // and backspace. A null symbol matches neither special name and goes to KeyPressed.
            if (ClearSymbol == symbol)
                ClearPressed.SafeExecute(symbol);
            else if (BackspaceSymbol == symbol)
                BackspacePressed.SafeExecute(symbol);
            else
                KeyPressed.SafeExecute(symbol);
        }

        public void ChangeLayout(ScreenKeyboardButtonViewModel[] buttons)
        {
            // Clearing before adding leaves the collection holding exactly the new array, in its
            // order; an empty array leaves the keyboard with no buttons.
            Buttons.Clear();
            Buttons.AddRange(buttons);
        }
    }
}
