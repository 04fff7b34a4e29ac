/*
 * Starts the program under mono on the shared private bus, with its own run folder, settings file
 * and terminal stub. The terminal listens on a free local port, and the Product.* variables point
 * the program into the run folder. Once the program owns its bus names, the fixture gets proxies,
 * turns every event into a one-line string in a blocking queue, and waits for the service to
 * become available and for the first Idle. Tests read that queue with Expect, which takes the
 * first matching line and parks the rest in pending, and with Clear, which empties both.
 * Subclasses choose only the connection mode, extra settings XML and terminal environment. Each is
 * bound to an xunit collection, so one program serves every test in a class.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DaltaFen.Foundation.CardAcceptorInterface;
using DaltaFen.Foundation.MoneyCollectorInterface;
using DaltaFen.Foundation.ServiceMenuInterface;
using DaltaFen.ObveFen.Interface;
using DaltaFen.ServiceBroker;
using Xunit;

namespace DaltaFen.Tests.Program
{
    /// <summary>
    /// DaltaFen.ObveFen.Cli.exe started as in use, on the shared private bus, with its own terminal stand-in
    /// and settings; the client side holds the program's four bus objects as the project's Publisher gives them.
    /// </summary>
    public abstract class ProgramFixture : IDisposable
    {
        /// <summary>
        /// The MoneyCollector and CardAcceptor proxies share this bus name and object path.
        /// </summary>
        public const string MoneyCollectorBus = "DaltaFen.MoneyCollector.BrisaroMoneyCollector";
        /// <summary>
        /// Unique per fixture. It holds config, data, logs, the terminal log and, as the working
        /// directory, the program's relative files.
        /// </summary>
        public readonly string RunDir = Path.Combine(Path.GetTempPath(), "obvefen-" + Guid.NewGuid().ToString("N"));
        public readonly BusFixture Bus = BusFixture.Shared;
        /// <summary>
        /// Started without a ready marker, so Start returns at once. Readiness is checked over the
        /// bus in the constructor.
        /// </summary>
        public readonly Process Program;
        public readonly IMoneyCollector MoneyCollector;
        public readonly ICardAcceptor CardAcceptor;
        public readonly IServiceMenu ServiceMenu;
        public readonly IBrisaroPresenter Presenter;
        /// <summary>
        /// Bus handlers add lines on their own threads, and the test thread takes them.
        /// </summary>
        public readonly BlockingCollection<string> Events = new BlockingCollection<string>();
        private readonly Process terminal;
        /// <summary>
        /// Holds lines taken while waiting for a different prefix, in the order they arrived.
        /// </summary>
        private readonly List<string> pending = new List<string>();

        protected ProgramFixture(bool permanent, string settings, IDictionary<string, string> terminalEnv = null)
        {
            // The same port goes into the settings and onto the terminal stub's command line.
            var port = FreePort();
            var config = Path.Combine(RunDir, "config", "ObveFen");
            Directory.CreateDirectory(config);
            Directory.CreateDirectory(Path.Combine(RunDir, "data"));
            // Written as UTF-16. The settings argument is spliced in after ReviseTime, and
            // permanent.ToString().ToLower() gives "true" or "false".
            File.WriteAllText(Path.Combine(config, "MoneyCollectorControllerSettings.xml"),
                "<MoneyCollectorControllerSettings><TerminalNumber>1</TerminalNumber><ReviseTime>2000-01-01T03:00:00</ReviseTime>" + settings +
                "<ConnectionSettings><PaymentServerAddress>127.0.0.1</PaymentServerAddress><PaymentServerPort>" + port + "</PaymentServerPort>" +
                "<PermanentConnection>" + permanent.ToString().ToLower() + "</PermanentConnection>" +
                "</ConnectionSettings></MoneyCollectorControllerSettings>", Encoding.Unicode);
            // The terminal starts and reports ready before the program, so its port is already
            // listening when the program connects.
            terminal = Bus.Start(BusFixture.Stub("Terminal"), port + " \"" + TerminalLog + "\"", "ready", terminalEnv);

            var exe = Path.Combine(BusFixture.Root, "DaltaFen.ObveFen.Cli", "bin", "Debug", "DaltaFen.ObveFen.Cli.exe");
            // The configs path is RunDir/config, and the settings file sits in its ObveFen
            // subfolder.
            Program = Bus.Start(exe, "", null, new Dictionary<string, string>
                                                   {
                                                       { "Product.ConfigsPath", Path.Combine(RunDir, "config") },
                                                       { "Product.LogsPath", Path.Combine(RunDir, "logs") },
                                                       { "Product.DataPath", Path.Combine(RunDir, "data") }
                                                   }, RunDir);

            try
            {
                var publisher = new Publisher();
                // Each Get waits up to 60 s for its name to have an owner.
                MoneyCollector = Get<IMoneyCollector>(publisher, MoneyCollectorBus, "/DaltaFen/MoneyCollector/BrisaroMoneyCollector");
                CardAcceptor = Get<ICardAcceptor>(publisher, MoneyCollectorBus, "/DaltaFen/MoneyCollector/BrisaroMoneyCollector");
                ServiceMenu = Get<IServiceMenu>(publisher, "DaltaFen.BrisaroMoneyCollector.ServiceMenu", "/DaltaFen/BrisaroMoneyCollector/ServiceMenu");
                Presenter = Get<IBrisaroPresenter>(publisher, "DaltaFen.BrisaroMoneyCollector.BrisaroPresenter", "/DaltaFen/BrisaroMoneyCollector/BrisaroPresenter");
                // Handlers are attached before the waits below, so the first Idle is recorded and
                // can then be consumed.
                Subscribe();
                // the terminal's pin-pad test every minute makes the service available
                WaitFor(() => ServiceMenu.ServiceAvailable, 150);
                // the machine turns available on its way into Idle: that Idle must not reach the first test
                Expect("Idle", 60);
            }
            catch
            {
                // xunit disposes no fixture whose constructor failed, and a program left on the bus would hold its names
                Dispose();
                // Rethrown after Dispose, so the original failure is what xunit reports.
                throw;
            }
        }

        /// <summary>The proxy once the program owns the bus name (a name with no owner gives none).</summary>
        private static T Get<T>(Publisher publisher, string busName, string path) where T : class
        {
            // WaitFor retries while GetService throws or returns null, for up to 60 s.
            T service = null;
            WaitFor(() => (service = publisher.GetService<T>(busName, path)) != null, 60);
            return service;
        }

        public string TerminalLog
        {
            // The terminal stub writes its REQ and RSP lines here, and tests parse them.
            get { return Path.Combine(RunDir, "terminal.log"); }
        }

        public string ProgramLog
        {
            get { return Path.Combine(RunDir, "logs", "DaltaFen.ObveFen.Cli.log"); }
        }

        private void Subscribe()
        {
            // Each line starts with the prefix that Expect matches. For example, a 1500 card
            // commit, not adjustable, for session 4 gives "OnCommitDeposit Card 1500 False 4",
            // with the sum added up over all moneys.
            MoneyCollector.OnDepositStarted += id => Events.Add("OnDepositStarted " + id.deviceId + " " + id.sessionId);
            MoneyCollector.OnCommitDeposit += d => Events.Add("OnCommitDeposit " + d.type + " " + d.moneys.Sum(m => m.amount) + " " + d.isAdjustable + " " + d.sessionId.sessionId);
            MoneyCollector.OnRequestDeposit += d => Events.Add("OnRequestDeposit " + d.moneys.Sum(m => m.amount));
            MoneyCollector.OnCancelDeposit += () => Events.Add("OnCancelDeposit");
            MoneyCollector.OnAdjustmentDeposit += () => Events.Add("OnAdjustmentDeposit");
            MoneyCollector.OnError += e => Events.Add("OnError " + e.id);
            MoneyCollector.OnActivated += () => Events.Add("OnActivated");
            MoneyCollector.OnDeactivated += () => Events.Add("OnDeactivated");
            CardAcceptor.OnAuthorizeError += e => Events.Add("OnAuthorizeError " + e.id);
            // The flag prints as True or False, giving "AvailabilityChanged True".
            ServiceMenu.AvailabilityChanged += s => Events.Add("AvailabilityChanged " + s);
            Presenter.ShowEnterPaymentSum += () => Events.Add("ShowEnterPaymentSum");
            // The message text is dropped here, so tests can only match the bare name.
            Presenter.ShowInfoMessage += s => Events.Add("ShowInfoMessage");
            // The text is kept, so a test can expect "ShowTerminalInfoMessage Insert card".
            Presenter.ShowTerminalInfoMessage += s => Events.Add("ShowTerminalInfoMessage " + s);
            Presenter.ShowAdjustingTerminalInfoMessage += s => Events.Add("ShowAdjustingTerminalInfoMessage " + s);
            // the machine enters Idle: IdleState deactivates the presenter
            Presenter.OnDeactivated += () => Events.Add("Idle");
        }

        /// <summary>
        /// Takes the first event starting with <paramref name="prefix"/>, waiting for it; the others stay, since
        /// signals raised one after another may arrive in another order.
        /// </summary>
        public string Expect(string prefix, int seconds = 30)
        {
            // Lines parked by an earlier Expect are searched first.
            var e = pending.FirstOrDefault(x => x.StartsWith(prefix));
            if (e != null)
            {
                pending.Remove(e);
                return e;
            }
            var until = DateTime.Now.AddSeconds(seconds);
            // The remaining time is recomputed on each pass and clamped at 0. Once the deadline
            // passes, TryTake returns false at once and the loop ends in a TimeoutException.
            while (Events.TryTake(out e, Math.Max(0, (int)(until - DateTime.Now).TotalMilliseconds)))
            {
                if (e.StartsWith(prefix))
                    return e;
                // A line that does not match is kept for a later Expect.
                pending.Add(e);
            }
            throw new TimeoutException("no " + prefix);
        }

        public void Clear()
        {
            // It drains without waiting. Events that arrive afterwards stay in the queue.
            string e;
            pending.Clear();
            while (Events.TryTake(out e))
            {
            }
        }

        /// <summary>
        /// Polls every 500 ms. Exceptions from the condition are retried until the deadline and
        /// then rethrown. A condition still false after the deadline gives a TimeoutException.
        /// </summary>
        public static void WaitFor(Func<bool> condition, int seconds)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (true)
            {
                try
                {
                    if (condition())
                        return;
                }
                catch (Exception)
                {
                    if (DateTime.Now > until)
                        throw;
                }
                if (DateTime.Now > until)
                    throw new TimeoutException();
                Thread.Sleep(500);
            }
        }

        public string[] TerminalRequests(string id)
        {
            // Lines come back in log order, so Last() is the most recent request of that id.
            return File.ReadAllLines(TerminalLog).Where(l => l.StartsWith("REQ " + id)).ToArray();
        }

        private static int FreePort()
        {
            // Port 0 lets the system choose a free port. The listener is stopped so the terminal
            // stub can bind to that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // Only this fixture's processes are stopped. The shared bus, broker and printer stay
            // up.
            BusFixture.Stop(Program);
            BusFixture.Stop(terminal);
        }
    }

    /// <summary>
    /// Binds PermanentProgram to the test classes marked with this collection name.
    /// </summary>
    [CollectionDefinition("Permanent program")]
    public class PermanentProgramCollection : ICollectionFixture<PermanentProgram>
    {
    }

    /// <summary>One socket to the terminal, purchases by PUR.</summary>
    public class PermanentProgram : ProgramFixture
    {
        public PermanentProgram() : base(true, "")
        {
        }
    }

    [CollectionDefinition("Failing close-day program")]
    public class FailingCloseDayCollection : ICollectionFixture<FailingCloseDayProgram>
    {
    }

    /// <summary>A terminal that refuses CloseDayShift, a 5-s revise retry, and a store holding a session left Requested.</summary>
    public class FailingCloseDayProgram : ProgramFixture
    {
        /// <summary>
        /// The terminal stub gets TERMINAL_FAIL_SRV_CLOSEDAY, and the program gets a 5000 ms revise
        /// retry and a prepared session store.
        /// </summary>
        public FailingCloseDayProgram()
            : base(true, "<RepeatReviseTimeout>5000</RepeatReviseTimeout><SessionManagerStorageFileName>" + ZombieStore() + "</SessionManagerStorageFileName>",
                   new Dictionary<string, string> { { "TERMINAL_FAIL_SRV_CLOSEDAY", "1" } })
        {
        }

        private static string ZombieStore()
        {
            // Builds a store in a temp file with one session that has transaction info and is
            // marked Requested. The returned path goes into SessionManagerStorageFileName.
            var file = Path.GetTempFileName();
            var manager = new DaltaFen.ObveFen.Core.Storage.SessionManager(file);
            var id = manager.OpenSession();
            manager.AddTransactionInfo(new DaltaFen.ObveFen.Core.TransactionInfo { AutorizationId = "A00077", InvoiceNumber = "000077" });
            manager.UpdateSessionState(id, DaltaFen.ObveFen.Core.Storage.SessionState.Requested);
            return file;
        }
    }

    [CollectionDefinition("Transactional program")]
    public class TransactionalProgramCollection : ICollectionFixture<TransactionalProgram>
    {
    }

    /// <summary>A socket per request, purchases by AUH (adjustable); the terminal answers 6 s after its INF, time enough to cancel.</summary>
    public class TransactionalProgram : ProgramFixture
    {
        /// <summary>
        /// Non-permanent connection, PurchaseByAuthorize, and a terminal that delays its answers by
        /// 6000 ms.
        /// </summary>
        public TransactionalProgram() : base(false, "<PurchaseByAuthorize>true</PurchaseByAuthorize>", new Dictionary<string, string> { { "TERMINAL_DELAY_MS", "6000" } })
        {
        }
    }

    [CollectionDefinition("Authorize program")]
    public class AuthorizeProgramCollection : ICollectionFixture<AuthorizeProgram>
    {
    }

    /// <summary>One socket to the terminal, payments by AUT (UseAuthorize, adjustable).</summary>
    public class AuthorizeProgram : ProgramFixture
    {
        /// <summary>
        /// Permanent connection with UseAuthorize set.
        /// </summary>
        public AuthorizeProgram() : base(true, "<UseAuthorize>true</UseAuthorize>")
        {
        }
    }
}
