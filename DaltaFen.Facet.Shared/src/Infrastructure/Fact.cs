/*
 * A boolean condition recomputed from the predicate on every read; any property change on the
 * observed object announces a new Value, whether or not the result differs.
 */
using System;
using System.ComponentModel;

namespace DaltaFen.Facet.Shared.Infrastructure
{
    public class Fact : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        private readonly Func<bool> predicate;

        public Fact(INotifyPropertyChanged observable, Func<bool> predicate)
        {
            this.predicate = predicate;

            observable.PropertyChanged += (sender, args) => PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Value"));
        }

        public bool Value
        {
            get { return predicate.Invoke(); }
        }
    }
}
