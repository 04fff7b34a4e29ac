/*
 * Measures one substep as the difference between the shared stopwatch's elapsed time at
 * construction and at Dispose; until Dispose, ElapsedMilliseconds stays 0.
 */
namespace DaltaFen.Facet.AdapterInterface.Profiler
{
    using System;
    using System.Diagnostics;

    internal class Step : IDisposable
    {
        private readonly Stopwatch sw;
        private readonly long swStart;

        public string Name
        {
            get; 
            private set;
        }

        public long ElapsedMilliseconds
        {
            get; 
            private set;
        }

        public Step(string name, Stopwatch sw)
        {
            this.sw = sw;
            this.swStart = sw.ElapsedMilliseconds;

            this.Name = name;
        }

        public void Dispose()
        {
            // Example: created at 100 ms and disposed at 250 ms gives 150; if disposed after the
            // profiler's stopwatch has stopped, it counts only up to the stop.
            this.ElapsedMilliseconds = this.sw.ElapsedMilliseconds - this.swStart;
        }
    }
}
