/*
 * Profiler that is disposed to end timing, with Substep returning a disposable that times one
 * part.
 */
namespace DaltaFen.Facet.AdapterInterface.Profiler
{
    using System;

    public interface IFacetProfiler : IDisposable
    {
        IDisposable Substep(string name);
    }
}
