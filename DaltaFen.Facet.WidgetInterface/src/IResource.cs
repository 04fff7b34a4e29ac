/*
 * Disposable resource that reports its origin and can be cloned.
 */
using System;

namespace DaltaFen.Facet.WidgetInterface
{
    public interface IResource : IDisposable
    {
        String Origin { get; }
        IResource Clone();
    }
}
