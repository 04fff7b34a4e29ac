/*
 * Starts one private D-Bus session daemon for the test run and sets DBUS_SESSION_BUS_ADDRESS in
 * this process. It then launches the broker and fiscal printer stubs under mono. Start launches an
 * exe and blocks until a line of its standard output contains a ready marker. It also records
 * every process it starts, so that Dispose can kill them all and then the daemon. Shared builds
 * the fixture lazily, so the first caller pays the start-up cost.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

// Tests on the private bus share fixed bus names, so the run is sequential.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DaltaFen.Tests.Program
{
    /// <summary>
    /// A private dbus-daemon with the broker and printer stand-ins on it, shared by the test run; this test
    /// process's bus connection points at it.
    /// </summary>
    public class BusFixture : IDisposable
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode runs the constructor once, even if two callers ask at
        /// the same time.
        /// </summary>
        private static readonly Lazy<BusFixture> shared = new Lazy<BusFixture>(() => new BusFixture());
        public static BusFixture Shared
        {
            get { return shared.Value; }
        }

        /// <summary>
        /// The name is unique per run. The printer stub receives it as an argument, and tests
        /// detect printing by watching its length grow.
        /// </summary>
        public readonly string ReceiptFile = Path.Combine(Path.GetTempPath(), "receipts-" + Guid.NewGuid().ToString("N") + ".txt");
        /// <summary>
        /// StartPrinter replaces this reference. Any earlier printer process stays in the list that
        /// Dispose stops.
        /// </summary>
        public Process Printer;

        /// <summary>
        /// Three levels above the test binaries, e.g. &lt;sln&gt;/Tests/bin/Debug/ gives
        /// &lt;sln&gt;. Stub and program paths are built from it.
        /// </summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../.."));
        private readonly List<Process> processes = new List<Process>();
        /// <summary>
        /// With --fork, the started process exits after forking, so the daemon can only be killed
        /// by the pid it prints.
        /// </summary>
        private readonly int daemonPid;

        private BusFixture()
        {
            // Dispose may run from both hooks. On a second pass, the processes and the daemon are
            // already gone, and Stop and the catch below absorb that.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Dispose();
            AppDomain.CurrentDomain.DomainUnload += (s, e) => Dispose();
            var daemon = Process.Start(new ProcessStartInfo("dbus-daemon", "--session --fork --print-address=1 --print-pid=1")
                                           { UseShellExecute = false, RedirectStandardOutput = true });
            // With --print-address=1 and --print-pid=1, both go to standard output, the address
            // first and then the pid, which is the order they are read here.
            var address = daemon.StandardOutput.ReadLine();
            daemonPid = int.Parse(daemon.StandardOutput.ReadLine());
            // Only the launching parent exits here. The forked daemon keeps running.
            daemon.WaitForExit();
            Environment.SetEnvironmentVariable("DBUS_SESSION_BUS_ADDRESS", address);
            Start(Stub("ServiceBroker"), "", "ready");
            StartPrinter();
        }

        public void StartPrinter(IDictionary<string, string> env = null)
        {
            // The path is quoted so a temp path containing spaces stays a single argument.
            Printer = Start(Stub("FiscalPrinter"), "\"" + ReceiptFile + "\"", "ready", env);
        }

        public static string Stub(string name)
        {
            return Path.Combine(Root, "stubs", name, "bin", "Debug", name + ".exe");
        }

        /// <summary>Starts an exe under mono and waits for a line of its output holding <paramref name="ready"/>.</summary>
        public Process Start(string exe, string args, string ready, IDictionary<string, string> env = null, string workingDirectory = null)
        {
            // mono's --debug adds file and line details to stack traces.
            var info = new ProcessStartInfo("mono", "--debug \"" + exe + "\" " + args)
                           {
                               UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true,
                               WorkingDirectory = workingDirectory ?? Path.GetDirectoryName(exe)
                           };
            // These variables are added on top of the inherited environment.
            foreach (var pair in env ?? new Dictionary<string, string>())
                info.EnvironmentVariables[pair.Key] = pair.Value;

            var process = new Process { StartInfo = info };
            var readyEvent = new ManualResetEventSlim();
            // The handler is attached before Start, so the first output line cannot be missed.
            // Data is null at end of stream.
            process.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.Contains(ready)) readyEvent.Set(); };
            // Standard error is read and discarded, so a full pipe cannot block the child.
            process.ErrorDataReceived += (s, e) => { };
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // Locked because Dispose can run on the ProcessExit thread.
            lock (processes)
                processes.Add(process);
            // A null marker means return at once. The program fixture starts the program this way
            // and checks readiness over the bus instead.
            if (ready != null && !readyEvent.Wait(TimeSpan.FromSeconds(60)))
                throw new TimeoutException(exe + " did not start");
            return process;
        }

        /// <summary>
        /// Kills the process and waits up to 5 s for it to exit. An InvalidOperationException from
        /// a process that is already gone or not started is swallowed.
        /// </summary>
        public static void Stop(Process process)
        {
            try
            {
                if (!process.HasExited)
                {
                    process.Kill();
                    process.WaitForExit(5000);
                }
            }
            catch (InvalidOperationException)
            {
            }
        }

        public void Dispose()
        {
            lock (processes)
                processes.ForEach(Stop);
            try
            {
                // GetProcessById throws ArgumentException when no such process exists, for example
                // on the second Dispose.
                Process.GetProcessById(daemonPid).Kill();
            }
            catch (ArgumentException)
            {
            }
        }
    }
}
