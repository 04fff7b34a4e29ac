/*
 * Profiler that measures nothing; Substep returns the same instance, so disposing a substep or the
 * profiler has no effect.
 */
namespace DaltaFen.Facet.AdapterInterface.Profiler
{
    using System;

    internal class NullFacetProfiler : IFacetProfiler
    {
        /// <summary>
        /// Single shared instance, returned by FacetProfiler.Start while no output is set.
        /// </summary>
        public static readonly NullFacetProfiler Instance = new NullFacetProfiler();

        public void Dispose()
        {
        }

        public IDisposable Substep(string name)
        {
            return this;
        }
    }
}
