/*
 * Holds one value and announces a change of Value on every set, even when the new value equals the
 * old, so bindings and Facts watching it refresh.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace DaltaFen.Facet.Shared.Infrastructure
{
    [Serializable]
    public class Observable<T> : INotifyPropertyChanged
    {
        private T value;

        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        public Observable()
        {
        }

        public Observable(T value)
        {
            this.value = value;
        }

        public T Value
        {
            get { return value; }
            set
            {
                this.value = value;
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Value"));
            }
        }

        /// <summary>
        /// The conversion throws NullReferenceException when the holder itself is null.
        /// </summary>
        public static implicit operator T(Observable<T> val) 
        {
            return val.value;
        }
    }
}
