/*
 * Times a named operation and its substeps on one Stopwatch started at construction; Dispose stops
 * the stopwatch and sends a text report to the output. Each Substep returns a Step that records
 * its own start offset on the shared stopwatch, so substeps may overlap or nest, and they are
 * reported in creation order.
 */
namespace DaltaFen.Facet.AdapterInterface.Profiler
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Text;

    internal class FacetProfilerImpl : IFacetProfiler
    {
        private readonly string name;
        private readonly Action<string> output;
        private readonly Stopwatch sw;
        private readonly List<Step> subSteps = new List<Step>();

        public FacetProfilerImpl(string name, Action<string> output)
        {
            this.name = name;
            this.output = output;
            this.sw = Stopwatch.StartNew();
        }

        public IDisposable Substep(string name)
        {
            var substep = new Step(name, this.sw);
            this.subSteps.Add(substep);

            return substep;
        }

        public void Dispose()
        {
            this.sw.Stop();
            this.DumpResults();
        }

        private void DumpResults()
        {
            var result = this.BuildReport();
            this.output(result);
        }

        /// <summary>
        /// Example: name Load, one substep Parse disposed after 12 ms, total 40 ms gives "Step
        /// Load:", then "  * Parse: 12 ms", then "Total: 40 ms"; a substep never disposed reports 0
        /// ms.
        /// </summary>
        private string BuildReport()
        {
            var sb = new StringBuilder();

            sb.AppendLine("Step {0}:".F(this.name));
            foreach (var sub in this.subSteps)
            {
                sb.AppendLine("  * {0}: {1} ms".F(sub.Name, sub.ElapsedMilliseconds));
            }

            sb.AppendLine("Total: {0} ms".F(this.sw.ElapsedMilliseconds));

            return sb.ToString();
        }
    }
}
