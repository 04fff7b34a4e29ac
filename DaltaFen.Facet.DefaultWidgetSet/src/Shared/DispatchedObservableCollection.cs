/*
 * Sends an observable collection's change and property notices to two DispatchEvent objects
 * instead of the base class events. Event subscriptions are stored in those objects, and the
 * overridden OnCollectionChanged and OnPropertyChanged hand each notice to the matching Fire call.
 * The base implementations are never called, so handlers are reached only through the
 * DispatchEvent objects.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Threading;

namespace DaltaFen.Facet.DefaultWidgetSet.Shared
{
    public class DispatchedObservableCollection<TItem> : ObservableCollection<TItem>
    {
        /// <summary>
        /// Separate holders keep collection change handlers and property change handlers apart.
        /// </summary>
        private readonly DispatchEvent collectionChanged = new DispatchEvent();
        private readonly DispatchEvent propertyChanged = new DispatchEvent();

        public DispatchedObservableCollection()
        {
        }

        /// <summary>
        /// Starts with the list's items.
        /// </summary>
        public DispatchedObservableCollection(List<TItem> list)
            : base(list)
        {
        }

        public DispatchedObservableCollection(Dispatcher dispatcher)
        {
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Passes this collection as the sender together with the original event arguments.
            collectionChanged.Fire(this, e);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            propertyChanged.Fire(this, e);
        }

        public override event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add
            {
                // Adding and removing go to the DispatchEvent, so subscribers are never attached
                // to the base class event.
                collectionChanged.Add(value);
            }
            remove
            {
                collectionChanged.Remove(value);
            }
        }

        protected override event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                propertyChanged.Add(value);
            }
            remove
            {
                propertyChanged.Remove(value);
            }
        }
    }
}
