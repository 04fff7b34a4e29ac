/*
 * Wraps a WPF ProgressBar whose value, minimum, maximum and style are bound to observable
 * properties of the view itself. The view is its own DataContext. SetStyle selects a style by key
 * from the control's own resources.
 */
using System.ComponentModel;
using System.Windows;
using DaltaFen.Facet.Shared.Infrastructure;

namespace DaltaFen.Facet.DefaultWidgetSet.ProgressBars
{
    public partial class CircleProgressBarView : INotifyPropertyChanged
    {
        // Declare the event
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        public CircleProgressBarView()
        {
            InitializeComponent();
            // Each observable exists before any binding reads it, and the numeric ones start at
            // their defaults.
            Progress = new Observable<double>();
            ProgressMin = new Observable<double>();
            ProgressMax = new Observable<double>();
            ProgressStyle = new Observable<Style>();
            DataContext = this;
        }

        public Observable<double> Progress { get; private set; }
        public Observable<double> ProgressMin { get; private set; }
        public Observable<double> ProgressMax { get; private set; }
        public Observable<Style> ProgressStyle { get; private set; }

        public void SetStyle(string styleName)
        {
            // Looks the key up only in this control's own Resources dictionary; a resource that is
            // not a Style makes the cast throw InvalidCastException.
            ProgressStyle.Value = (Style)Resources[styleName];
        }
    }
}
