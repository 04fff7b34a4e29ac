/*
 * Event aggregator contract: register and unregister handler objects, publish data or a T with a
 * parameterless constructor, and set a callback for handler errors.
 */
using System;

namespace DaltaFen.Foundation.Common.Infrastructure.EventAggregator
{
    public interface IEventPublisher
    {
        void Register(object handler);

        void Unregister(object handler);

        void Publish<T>(T data);

        void Publish<T>() where T : new();

        void OnHandlerError(Action<Exception> action);
    }
}
