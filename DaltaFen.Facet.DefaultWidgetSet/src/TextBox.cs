/*
 * Wraps a WPF TextBlock as a named text widget that exposes font, colour, alignment, padding,
 * wrapping and text through properties that mostly pass straight to the control. Text can also be
 * produced from values through Format or NullFormat, with placeholder text when the needed format
 * is unset. Every text assignment goes through environment-variable expansion before it reaches
 * the control. The constructor sets the defaults through the same property setters that callers
 * use later, so the control starts with zero padding, left alignment, empty text, size 14 and
 * black text.
 */
using System;
using System.Drawing;
using DaltaFen.Facet.WidgetInterface;
using DaltaFen.Facet.WidgetInterface.Resources;
using System.Windows;
using System.Windows.Controls;
using Environment = System.Environment;

namespace DaltaFen.Facet.DefaultWidgetSet
{
    public class TextBox : WidgetBase<TextBlock>, ITextDisplay
    {
        /// <summary>
        /// Chains to the full constructor with a null repository.
        /// </summary>
        public TextBox(string name)
            : this(null, name)
        {
        }

        /// <summary>
        /// The TextBlock starts pinned to the top-left with wrapping on, and its Name matches the
        /// widget name.
        /// </summary>
        public TextBox(IWidgetRepository repository, string name)
            : base(name, new TextBlock
                             {
                                 Name = name,
                                 HorizontalAlignment = HorizontalAlignment.Left,
                                 VerticalAlignment = VerticalAlignment.Top,
                                 TextWrapping = TextWrapping.Wrap
                             })
        {
            HorizontalIndent = 0;
            VerticalIndent = 0;
            Alignment = TextAlignment.Left;
            Text = string.Empty;
            FontSize = 14;
            FontColor = Color.Black;
        }

        public TextAlignment Alignment
        {
            get { return WidgetControl.TextAlignment; }
            set { WidgetControl.TextAlignment = value; }
        }

        /// <summary>
        /// Holds the last Font set, because the getter returns this stored object rather than
        /// anything read back from the control.
        /// </summary>
        Font font;
        [Obsolete("Use FontSize, FontFamily, FontWeight, FontStyle and TextDecorations instead")]
        public Font Font
        {
            get { return font; }
            set
            {
                font = value;
                // Copies the size, family, style and weight into the control one by one, so later
                // changes to FontSize and the other properties are not reflected in this stored
                // Font.
                WidgetControl.FontSize = font.GetSize();
                WidgetControl.FontFamily = font.GetFamily();
                WidgetControl.FontStyle = font.GetStyle();
                WidgetControl.FontWeight = font.GetWeight();
            }
        }

        /// <summary>
        /// Keeps the System.Drawing colour as it was given, because the control holds only the
        /// converted media brush.
        /// </summary>
        Color fontcolor;
        public Color FontColor
        {
            get { return fontcolor; }
            set
            {
                fontcolor = value;
                // The colour is converted to a media colour and the new brush is passed through
                // FreezeIt before it is assigned.
                WidgetControl.Foreground = new System.Windows.Media.SolidColorBrush(fontcolor.ToMediaColor())
                                               .FreezeIt();
            }
        }

        public double FontSize
        {
            get { return WidgetControl.FontSize; }
            set { WidgetControl.FontSize = value; }
        }

        public string FontFamily
        {
            get { return WidgetControl.FontFamily.Source; }
            // Each set builds a new FontFamily from the name, and the getter returns its Source.
            set { WidgetControl.FontFamily = new System.Windows.Media.FontFamily(value); }
        }

        public FontWeight FontWeight
        {
            get { return WidgetControl.FontWeight; }
            set { WidgetControl.FontWeight = value; }
        }

        public System.Windows.FontStyle FontStyle
        {
            get { return WidgetControl.FontStyle; }
            set { WidgetControl.FontStyle = value; }
        }

        public TextDecorationCollection TextDecorations
        {
            get { return WidgetControl.TextDecorations; }
            set { WidgetControl.TextDecorations = value; }
        }

        public string Text
        {
            get { return WidgetControl.Text; }
            // Expands %NAME% references from the process environment, so "%TEMP%\x" is stored with
            // the real path in its place; a null value makes ExpandEnvironmentVariables throw
            // ArgumentNullException.
            set { WidgetControl.Text = Environment.ExpandEnvironmentVariables(value); }
        }

        /// <summary>
        /// A call with a single argument binds here rather than to the params overload, because C#
        /// prefers a match in normal form over one in expanded form.
        /// </summary>
        public void RenderTextFrom(object value)
        {
            // When HasDefaultValue reports true the value is formatted with NullFormat, otherwise
            // with Format; an unset format becomes placeholder text and is still passed through F.
            if (value.HasDefaultValue())
            {
                var format = NullFormat ?? "<NullFormat> is not defined";
                Text = format.F(value);
            }
            else
            {
                var format = Format ?? "<Format> is not defined";
                Text = format.F(value);
            }
        }

        /// <summary>
        /// Used when there are two or more arguments; when IsNull reports true, NullFormat is shown
        /// as it stands, with nothing formatted into it.
        /// </summary>
        public void RenderTextFrom(params object[] value)
        {
            if (value.IsNull())
            {
                Text = NullFormat ?? "<NullFormat> is not defined";
            }
            else
            {
                var format = Format ?? "<Format> is not defined";
                Text = format.F(value);
            }
        }

        public string Format { get; set; }
        public string NullFormat { get; set; }

        public int HorizontalIndent
        {
            get { return (int) WidgetControl.Padding.Left; }
            set
            {
                // Left and right padding are both set to the value and top and bottom are kept, so
                // 5 on padding (0,2,0,2) gives (5,2,5,2); the getter reads Left only and truncates
                // it to int.
                WidgetControl.Padding = new Thickness(value, WidgetControl.Padding.Top,
                                                      value, WidgetControl.Padding.Bottom);
            }
        }

        public int VerticalIndent
        {
            get { return (int) WidgetControl.Padding.Top; }
            set
            {
                WidgetControl.Padding = new Thickness(WidgetControl.Padding.Left, value,
                                                      WidgetControl.Padding.Right, value);
            }
        }

        public static readonly string[] Delim = new[] {Environment.NewLine};

        public bool WrapText
        {
            // Any mode other than NoWrap reads as true, including WrapWithOverflow, but the setter
            // only ever writes Wrap or NoWrap.
            get { return WidgetControl.TextWrapping != TextWrapping.NoWrap; }
            set { WidgetControl.TextWrapping = value ? TextWrapping.Wrap : TextWrapping.NoWrap; }
        }

        public override string ToString()
        {
            return "TextBox [" + Name + "]";
        }
    }
}
