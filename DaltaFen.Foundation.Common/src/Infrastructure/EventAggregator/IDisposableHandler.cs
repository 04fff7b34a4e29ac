/*
 * A handler that signals through the Disposed event when it is disposed.
 */
using System;

namespace DaltaFen.Foundation.Common.Infrastructure.EventAggregator
{
    public interface IDisposableHandler
    {
        event Action Disposed;
    }
}
