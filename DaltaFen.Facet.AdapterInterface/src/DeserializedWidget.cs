/*
 * Holds a widget together with the XML element it was built from and the styles element, and
 * raises PropertyChanged when the widget is replaced. The constructor sets all three without
 * notifying; SetWidget replaces the widget and its source and then notifies once for each.
 * StylesSource never changes after construction.
 */
namespace DaltaFen.Facet.AdapterInterface
{
    using System.ComponentModel;
    using System.Xml;
    using JetBrains.Annotations;
    using DaltaFen.Facet.WidgetInterface;

    public class DeserializedWidget : INotifyPropertyChanged
    {
        public IWidget Widget
        {
            get; 
            private set;
        }

        public XmlElement WidgetSource
        {
            get; 
            private set;
        }

        public XmlElement StylesSource
        {
            get;
            private set;
        }

        public DeserializedWidget(IWidget widget, XmlElement widgetSource, XmlElement stylesSource)
        {
            this.StylesSource = stylesSource;
            this.WidgetSource = widgetSource;
            this.Widget = widget;
        }

        public void SetWidget(IWidget widget, XmlElement widgetSource)
        {
            this.Widget = widget;
            this.WidgetSource = widgetSource;

            // Both properties are assigned before either event fires, so a handler for either name
            // sees the new pair.
            this.OnPropertyChanged("Widget");
            this.OnPropertyChanged("WidgetSource");
        }

        public event PropertyChangedEventHandler PropertyChanged;		

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(string propertyName)		
        {			
            // Copies the delegate first, so an unsubscribe on another thread between the null
            // check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;			
            if (handler != null) 
            {				
                handler(this, new PropertyChangedEventArgs(propertyName));			
            }		
        }
    }
}
