/*
 * Describes an on-screen keyboard as XML-serializable data: a KeysMap holds defaults and named
 * KeysLayouts of LayoutKeys, and each key carries one KeyAction subclass. BuildLayouts turns every
 * layout into an array of PressableButton view models. Images come from an IResourceManager, and
 * each value falls back from the key to the map default and then to a fixed value. Each key's
 * command is created by KeyAction.ToButton, which connects it to one of the callbacks passed in.
 * ColorParser turns the foreground strings into colours.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Serialization;
using DaltaFen.Facet.Shared.Infrastructure;
using DaltaFen.Facet.WidgetInterface;
using DaltaFen.Facet.WidgetInterface.Resources;

namespace DaltaFen.Facet.DefaultWidgetSet
{
    /// <summary>
    /// The Default values apply to every key that leaves the matching value null.
    /// </summary>
    public class KeysMap
    {
        public string DefaultLayout { get; set; }

        public string DefaultNormalImage { get; set; }
        public string DefaultPressedImage { get; set; }
        public string DefaultDisabledImage { get; set; }

        public double? DefaultWidth { get; set; }
        public double? DefaultHeight { get; set; }

        public string DefaultFontFamily { get; set; }
        public double? DefaultFontSize { get; set; }
        public string DefaultForeground { get; set; }

        public List<KeysLayout> Layouts { get; set; }

        public KeysMap()
        {
            Layouts = new List<KeysLayout>();
        }

        /// <summary>
        /// The default images are loaded once and shared. Example: a key with Width null and
        /// DefaultWidth 40 gets 40, and with both null it gets NaN, which lets WPF size the button
        /// automatically. An empty Layouts list gives an empty dictionary.
        /// </summary>
        public IDictionary<string, KeyboardButtonViewModel[]> BuildLayouts(
            Action<string> onSymbolPressed, Observable<bool> canEnterSymbol,
            Action onBackspace, Action onClear, Action<string> onChangeLayout, IResourceManager resourceManager)
        {
            var result = new Dictionary<string, KeyboardButtonViewModel[]>();
            var defaultNormalImage = LoadIfExists(DefaultNormalImage, resourceManager);
            var defaultPressedImage = LoadIfExists(DefaultPressedImage, resourceManager);
            var defaultDisabledImage = LoadIfExists(DefaultDisabledImage, resourceManager);

            foreach (var layout in Layouts)
            {
                var buttons = new List<KeyboardButtonViewModel>();
                foreach (var key in layout.Keys)
                {
                    var button = new PressableButton
                    {
                        TextOverImages = Visibility.Visible,
                        Text = key.Text,
                        NormalImage = LoadIfExists(key.NormalImage, resourceManager) ?? defaultNormalImage,
                        PressedImage = LoadIfExists(key.PressedImage, resourceManager) ?? defaultPressedImage,
                        DisabledImage = LoadIfExists(key.DisabledImage, resourceManager) ?? defaultDisabledImage,
                        LogoImage = LoadIfExists(key.LogoImage, resourceManager),
                        Width = key.Width ?? DefaultWidth ?? double.NaN,
                        Height = key.Height ?? DefaultHeight ?? double.NaN
                    };
                    // Canvas.Left and Canvas.Top take effect only when the button is placed in a
                    // Canvas. X and Y are also copied into the view model.
                    button.SetValue(Canvas.LeftProperty, key.X);
                    button.SetValue(Canvas.TopProperty, key.Y);
                    var fontSize = key.FontSize ?? DefaultFontSize;
                    // When neither the key nor the map gives a size, the button keeps its own
                    // default font size.
                    if (fontSize.HasValue)
                    {
                        button.FontSize = fontSize.Value;
                    }
                    button.FontFamily = new System.Windows.Media.FontFamily(key.FontFamily ?? DefaultFontFamily ?? "Tahoma");
                    // A key without an Action throws NullReferenceException here.
                    button.Command = key.Action.ToButton(onSymbolPressed, canEnterSymbol, onBackspace, onClear, onChangeLayout);
                    // Example: "#FF0000" gives red. With no foreground on the key or the map,
                    // Black is used.
                    var color = ColorParser.ParseString(key.Foreground ?? DefaultForeground ?? "Black");
                    button.Foreground = new System.Windows.Media.SolidColorBrush(color.ToMediaColor()).FreezeIt();
                    buttons.Add(new KeyboardButtonViewModel { Button = button, X = key.X, Y = key.Y });
                }

                // The indexer means a later layout with the same name replaces an earlier one.
                result[layout.Name] = buttons.ToArray();
            }
            return result;
        }

        /// <summary>
        /// Returns null for an empty path or a resource the manager does not have, so the ??
        /// fallbacks in BuildLayouts take over.
        /// </summary>
        private ImageSource LoadIfExists(string imagePath, IResourceManager resourceManager)
        {
            if (imagePath.IsNullOrEmpty())
            {
                return null;
            }
            if (!resourceManager.IsExists<ImageResource>(imagePath))
            {
                return null;
            }
            return resourceManager.GetResource<ImageResource>(imagePath).AsImageSource();
        }
    }

    public class ColorParser
    {
        /// <summary>
        /// Example: "#80FF0000" has length 9 and gives alpha 128 and red 255, while a 7-character
        /// "#RRGGBB" gives an opaque colour. Any other string, including # strings of other
        /// lengths, goes to Color.FromName, so names such as "Black" work. A null value throws at
        /// StartsWith, and bad hex digits throw from Int32.Parse.
        /// </summary>
        public static System.Drawing.Color ParseString(string value)
        {
            if (value.StartsWith("#"))
            {
                if (value.Length == 7)
                {
                    var red = Int32.Parse(value.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
                    var green = Int32.Parse(value.Substring(3, 2), System.Globalization.NumberStyles.HexNumber);
                    var blue = Int32.Parse(value.Substring(5, 2), System.Globalization.NumberStyles.HexNumber);
                    return System.Drawing.Color.FromArgb(red, green, blue);
                }

                if (value.Length == 9)
                {
                    var alfa = Int32.Parse(value.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
                    var red = Int32.Parse(value.Substring(3, 2), System.Globalization.NumberStyles.HexNumber);
                    var green = Int32.Parse(value.Substring(5, 2), System.Globalization.NumberStyles.HexNumber);
                    var blue = Int32.Parse(value.Substring(7, 2), System.Globalization.NumberStyles.HexNumber);
                    return System.Drawing.Color.FromArgb(alfa, red, green, blue);
                }
            }
            return System.Drawing.Color.FromName(value);
        }
    }

    public class KeysLayout
    {
        public string Name { get; set; }

        public List<LayoutKey> Keys { get; set; }

        public KeysLayout()
        {
            Keys = new List<LayoutKey>();
        }
    }

    public class LayoutKey
    {
        public string Text { get; set; }

        public string NormalImage { get; set; }

        public string DisabledImage { get; set; }

        public string PressedImage { get; set; }

        public string LogoImage { get; set; }

        public double? FontSize { get; set; }

        public string FontFamily { get; set; }

        public double X { get; set; }

        public double Y { get; set; }

        public double? Width { get; set; }

        public double? Height { get; set; }

        public KeyAction Action { get; set; }

        public string Foreground { get; set; }
    }

    /// <summary>
    /// XmlInclude lets XmlSerializer read and write these subclasses wherever a KeyAction is
    /// declared; in the XML the concrete type is chosen with xsi:type.
    /// </summary>
    [XmlInclude(typeof(Backspace))]
    [XmlInclude(typeof(Clear))]
    [XmlInclude(typeof(AddSymbol))]
    [XmlInclude(typeof(ChangeLayout))]
    public abstract class KeyAction
    {
        /// <summary>
        /// Every subclass receives all the callbacks and builds its command from the one it needs.
        /// </summary>
        public abstract ICommand ToButton(
            Action<string> symbolPressed, Observable<bool> canEnterSymbol,
            Action backspacePressed, Action clearPressed, Action<string> layoutChanged);
    }

    public class Backspace : KeyAction
    {
        public override ICommand ToButton(
            Action<string> symbolPressed, Observable<bool> canEnterSymbol,
            Action backspacePressed, Action clearPressed, Action<string> layoutChanged)
        {
            return new DelegatingCommand(() =>
            {
                backspacePressed();
            });
        }
    }

    public class Clear : KeyAction
    {
        public override ICommand ToButton(
            Action<string> symbolPressed, Observable<bool> canEnterSymbol,
            Action backspacePressed, Action clearPressed, Action<string> layoutChanged)
        {
            return new DelegatingCommand(() =>
            {
                clearPressed();
            });
        }
    }

    public class AddSymbol : KeyAction
    {
        public string Symbol { get; set; }

        public override ICommand ToButton(
            Action<string> symbolPressed, Observable<bool> canEnterSymbol,
            Action backspacePressed, Action clearPressed, Action<string> layoutChanged)
        {
            // Only symbol keys get a Fact built on canEnterSymbol, so InputEnabled can disable
            // them. Backspace, clear and layout keys are given no such condition.
            return new DelegatingCommand(() =>
            {
                symbolPressed(Symbol);
            }, new Fact(canEnterSymbol, () => canEnterSymbol.Value));
        }
    }

    public class ChangeLayout : KeyAction
    {
        public string Layout { get; set; }

        public override ICommand ToButton(
            Action<string> symbolPressed, Observable<bool> canEnterSymbol,
            Action backspacePressed, Action clearPressed, Action<string> layoutChanged)
        {
            return new DelegatingCommand(() =>
            {
                // The layout name is resolved by the callback only when the key is pressed, so a
                // name that is not in the map surfaces as an exception from the keyboard at that
                // point.
                layoutChanged(Layout);
            });
        }
    }
}
