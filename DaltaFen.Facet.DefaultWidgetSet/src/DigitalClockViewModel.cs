/*
 * Holds the clock's display settings as observables, together with a formatted time string that a
 * DispatcherTimer refreshes. The constructor sets the defaults: a frozen black brush, size 16, the
 * system message font, normal style and weight, and centred text. It then formats the time once
 * and starts the timer, reading the interval as milliseconds. Changing the pattern or the interval
 * reformats the time at once. Dispose stops the timer.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using DaltaFen.Facet.Shared.Infrastructure;
using DaltaFen.Foundation.Common.Infrastructure;

namespace DaltaFen.Facet.DefaultWidgetSet
{
    class DigitalClockViewModel : IDisposable
    {
        public string Pattern { get; private set; }

        public int Interval { get; private set; }

        public Observable<string> DateTime { get; private set; }

        public Observable<Brush> FontColor { get; private set; }

        public Observable<double> FontSize { get; private set; }

        public Observable<System.Windows.Media.FontFamily> FontFamily { get; private set; }

        public Observable<FontStyle> FontStyle { get; private set; }

        public Observable<FontWeight> FontWeight { get; private set; }

        public Observable<TextAlignment> Alignment { get; private set; }

        /// <summary>
        /// A DispatcherTimer ticks on the dispatcher of the thread that creates it, so this object
        /// must be built on the UI thread whose view shows the time.
        /// </summary>
        private readonly DispatcherTimer timer = new DispatcherTimer(DispatcherPriority.Send);

        public DigitalClockViewModel(string pattern, int interval)
        {
            Pattern = pattern;
            Interval = interval;
            FontColor = new Observable<Brush>(new SolidColorBrush(Colors.Black).FreezeIt());
            FontSize = new Observable<double>(16);
            FontFamily = new Observable<System.Windows.Media.FontFamily>(SystemFonts.MessageFontFamily);
            FontStyle = new Observable<FontStyle>(System.Windows.FontStyles.Normal);
            FontWeight = new Observable<FontWeight>(System.Windows.FontWeights.Normal);
            Alignment = new Observable<TextAlignment>(TextAlignment.Center);
            DateTime = new Observable<string>();
            // Formatting once before the timer starts means the text is set before the first tick
            // arrives.
            SetDateTime();
            timer.Interval = TimeSpan.FromMilliseconds(interval);
            timer.Tick += (o, e) => SetDateTime();
            timer.Start();
        }

        private void SetDateTime()
        {
            // Formats SystemTime.Now() with the current Pattern and publishes the result through
            // the DateTime observable.
            DateTime.Value = SystemTime.Now().ToString(Pattern);
        }

        public void Dispose()
        {
            timer.Stop();
        }

        public void SetPattern(string value)
        {
            Pattern = value;
            SetDateTime();
        }

        public void SetInterval(int value)
        {
            Interval = value;
            // The new value is applied to the timer as milliseconds, and the text is refreshed now
            // instead of waiting for the next tick.
            timer.Interval = TimeSpan.FromMilliseconds(Interval);
            SetDateTime();
        }
    }
}
