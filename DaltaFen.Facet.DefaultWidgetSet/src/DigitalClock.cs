/*
 * A clock widget that forwards font, colour, alignment, time pattern and refresh interval into a
 * DigitalClockViewModel, which serves as the view's DataContext. The view model is created with
 * the pattern "HH:mm" and the interval 5.Seconds(), and it starts its timer when the widget is
 * constructed. The font-related setters write straight into the view model's observables,
 * converting System.Drawing values into WPF types on the way.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DaltaFen.Facet.Shared.Infrastructure;
using DaltaFen.Facet.WidgetInterface;
using DaltaFen.Facet.WidgetInterface.Resources;
using DaltaFen.Foundation.Common.Infrastructure;

namespace DaltaFen.Facet.DefaultWidgetSet
{
    public class DigitalClock : WidgetBase<DigitalClockView>
    {
        public DigitalClock(string name)
            : this(null, name)
        {
        }

        /// <summary>
        /// Instance field initializers run before the base constructor, so viewModel already exists
        /// when it becomes the DataContext of the view, whose Name is set to the widget name.
        /// </summary>
        public DigitalClock(IWidgetRepository repository, string name)
            : base(name, new DigitalClockView() { Name = name })
        {
            WidgetControl.DataContext = viewModel;
        }

        private Font font;

        private System.Drawing.Color fontcolor;

        private DigitalClockViewModel viewModel = new DigitalClockViewModel("HH:mm", 5.Seconds());

        public TextAlignment Alignment
        {
            get { return viewModel.Alignment; }
            set { viewModel.Alignment.Value = value; }
        }

        public string Pattern
        {
            get { return viewModel.Pattern; }
            set { viewModel.SetPattern(value); }
        }

        public int Interval
        {
            get { return viewModel.Interval; }
            set { viewModel.SetInterval(value); }
        }

        public Font Font
        {
            get { return font; }
            set
            {
                // Replacing the font with a different instance disposes the old one, so the widget
                // owns every Font assigned to it. Size, family, style and weight are then copied
                // from the new font into the view model.
                if (font != null && font != value)
                {
                    font.Dispose();
                }
                font = value;
                viewModel.FontSize.Value = SystemDrawingExtensions.GetSize(font);
                viewModel.FontFamily.Value = SystemDrawingExtensions.GetFamily(font);
                viewModel.FontStyle.Value = SystemDrawingExtensions.GetStyle(font);
                viewModel.FontWeight.Value = SystemDrawingExtensions.GetWeight(font);
            }
        }

        public System.Drawing.Color FontColor
        {
            get { return fontcolor; }
            set
            {
                fontcolor = value;
                // The System.Drawing colour is kept for the getter, while the view receives a
                // frozen WPF brush built from it.
                viewModel.FontColor.Value = new SolidColorBrush(value.ToMediaColor()).FreezeIt();
            }
        }

        public double FontSize
        {
            get { return viewModel.FontSize.Value; }
            // This writes to the view model only, so after a change here the Font getter no longer
            // matches the size shown. The same holds for FontFamily, FontWeight and FontStyle.
            set { viewModel.FontSize.Value = value; }
        }

        public string FontFamily
        {
            // Returns the family name held in the WPF FontFamily's Source.
            get { return viewModel.FontFamily.Value.Source; }
            set { viewModel.FontFamily.Value = new System.Windows.Media.FontFamily(value); }
        }

        public System.Windows.FontWeight FontWeight
        {
            // The Observable is returned as a FontWeight through a conversion on Observable, as
            // with Alignment and FontStyle.
            get { return viewModel.FontWeight; }
            set { viewModel.FontWeight.Value = value; }
        }

        public System.Windows.FontStyle FontStyle
        {
            get { return viewModel.FontStyle; }
            set { viewModel.FontStyle.Value = value; }
        }
    }
}
