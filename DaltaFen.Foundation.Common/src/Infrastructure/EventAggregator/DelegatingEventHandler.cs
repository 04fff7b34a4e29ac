/*
 * Adapts an Action<T> to IEventHandler<T>, so that a method can be registered with an event
 * publisher and later unregistered as the same handler object.
 */
using System;

namespace DaltaFen.Foundation.Common.Infrastructure.EventAggregator
{
    public class DelegatingEventHandler<T> : IEventHandler<T>
    {
        private readonly Action<T> handler;

        public DelegatingEventHandler(Action<T> handler)
        {
            this.handler = handler;
        }

        public void Handle(T data)
        {
            handler(data);
        }
    }
}
