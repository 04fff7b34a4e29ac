/*
 * Code-behind for the clock's XAML view that only loads its markup.
 */
using System.Windows.Controls;

namespace DaltaFen.Facet.DefaultWidgetSet
{
    public partial class DigitalClockView : UserControl
    {
        public DigitalClockView()
        {
            InitializeComponent();
        }
    }
}
