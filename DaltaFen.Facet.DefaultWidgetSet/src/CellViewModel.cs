/*
 * Backs one cell of a NumBoxView. All styling properties return the owning view's shared
 * Observable objects, so one change on the view restyles every cell at once. Text and Margin
 * belong to the cell alone. The left margin comes from the interval given at construction and is
 * the only spacing set.
 */
using System.Windows;
using System.Windows.Media;
using DaltaFen.Facet.Shared.Infrastructure;

namespace DaltaFen.Facet.DefaultWidgetSet
{
    public class CellViewModel
    {
        /// <summary>
        /// The owning view, whose shared observables every styling getter returns.
        /// </summary>
        private readonly NumBoxView view;

        public Observable<Brush> CellImage
        {
            get
            {
                return view.CellImage;
            }
        }

        public Observable<int> Width
        {
            get
            {
                return view.CellWidth;
            }
        }

        public Observable<int> Height
        {
            get
            {
                return view.CellHeight;
            }
        }

        public Observable<Brush> FontColor
        {
            get
            {
                return view.FontColor;
            }
        }

        public Observable<double> FontSize
        {
            get
            {
                return view.TextFontSize;
            }
        }

        public Observable<FontFamily> FontFamily
        {
            get
            {
                return view.TextFontFamily;
            }
        }

        public Observable<FontStyle> FontStyle
        {
            get
            {
                return view.TextFontStyle;
            }
        }

        public Observable<FontWeight> FontWeight
        {
            get
            {
                return view.TextFontWeight;
            }
        }

        public Observable<string> Text { get; private set; }
        public Observable<Thickness> Margin { get; private set; }

        public void SetText(string text)
        {
            Text.Value = text;
        }

        public CellViewModel(NumBoxView view, int interval)
        {
            // Text starts as an empty string rather than null, so an unfilled cell shows nothing.
            Text = new Observable<string>(string.Empty);
            // Only the left side carries spacing: an interval of 6 gives a Thickness of (6,0,0,0).
            Margin = new Observable<Thickness>(new Thickness(interval, 0, 0, 0));
            this.view = view;
        }
    }
}
