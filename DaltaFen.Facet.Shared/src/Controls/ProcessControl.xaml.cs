/*
 * Exposes Started and WaitingMessage as dependency properties and makes the control its own data
 * context, so its markup binds directly to them.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DaltaFen.Facet.Shared.Controls
{
    public partial class ProcessControl : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty WaitingMessageProperty =
            DependencyProperty.Register("WaitingMessage", typeof(string), typeof(ProcessControl));

        public static readonly DependencyProperty StartedProperty =
            DependencyProperty.Register("Started", typeof(bool), typeof(ProcessControl));

        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        public ProcessControl()
        {
            // Set before InitializeComponent so bindings created while the markup loads already
            // resolve against this control.
            DataContext = this;
            InitializeComponent();
        }

        public bool Started
        {
            get { return (bool)GetValue(StartedProperty); }
            set
            {
                SetValue(StartedProperty, value);
                // This notice is raised only when Started is set through this property; values
                // written by a binding or by SetValue bypass it.
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Started"));
            }
        }

        public string WaitingMessage
        {
            get { return (string)GetValue(WaitingMessageProperty); }
            set { SetValue(WaitingMessageProperty, value); }
        }
    }
}
