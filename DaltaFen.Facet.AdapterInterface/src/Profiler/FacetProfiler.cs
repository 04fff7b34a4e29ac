/*
 * Entry point for profiling: until EnableProfilingTo gets an output, Start returns the shared
 * no-op profiler; after that, each Start returns a new timing profiler that writes its report to
 * that output when disposed.
 */
namespace DaltaFen.Facet.AdapterInterface.Profiler
{
    using System;

    public static class FacetProfiler
    {
        private static Action<string> Output;

        public static void EnableProfilingTo(Action<string> output)
        {
            Output = output;
        }

        public static IFacetProfiler Start(string name)
        {
            if (Output.IsNotNull())
            {
                return new FacetProfilerImpl(name, Output);
            }

            return NullFacetProfiler.Instance;
        }
    }
}
