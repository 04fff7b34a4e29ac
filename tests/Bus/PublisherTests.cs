/*
 * Runs the bus service layer end to end on the session bus. An echo service is published through
 * Publisher, found through the broker, and called through the proxy that Publisher.GetService
 * returns, to show that class-typed values, nulls, dictionaries, arrays and events survive the
 * trip. The proxy is built once and shared by the tests that read echo. BusFixture.Shared supplies
 * the printer process that one test stops and restarts. Further tests cover DBusController
 * dependency tracking against that printer, refusal of a bus name held by another owner, and
 * PropertyController's lists of properties and operations.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using DaltaFen.Foundation.Common;
using DaltaFen.Foundation.Common.Infrastructure;
using DaltaFen.Foundation.Common.Infrastructure.Dbus;
using DaltaFen.Foundation.FiscalPrinterInterface;
using DaltaFen.Foundation.ServiceInterface;
using DaltaFen.ServiceBroker;
using DaltaFen.ServiceBroker.BusController;
using DaltaFen.ServiceBroker.Interface;
using DaltaFen.Tests.Program;
using NDesk.DBus;
using Xunit;

namespace DaltaFen.Tests.Bus
{
    [DaltaFenInterface(typeof(IEcho))]
    public interface IEcho
    {
        Deposit Echo(Deposit deposit);

        Property[] Describe(string name, RegistryEntry entry);

        event Action<Deposit> OnEcho;
    }

    public class EchoService : IEcho
    {
        public Deposit Echo(Deposit deposit)
        {
            // OnEcho is raised before returning, which is how the event test sees each call. The
            // empty initial handler keeps the event non-null, so no null check is needed here.
            OnEcho(deposit);
            return deposit;
        }

        public Property[] Describe(string name, RegistryEntry entry)
        {
            // The second element is null, and the entry's Description may be null. The test reads
            // these back as a Property whose Name is "" and as a Value of "", so nulls arrive as
            // empty strings. Meta["k"] throws if the key is absent.
            return new[] { new Property(name, entry.Description, entry.Meta["k"], string.Join(",", entry.Interfaces)), null };
        }

        public event Action<Deposit> OnEcho = d => { };
    }

    [DaltaFenInterface(typeof(IPrinterUser))]
    public interface IPrinterUser
    {
    }

    public class PrinterUser : IPrinterUser
    {
    }

    public class PublisherTests
    {
        /// <summary>
        /// Every test instance gets the same fixture. The dependency test stops its Printer process
        /// and must restart it for the tests that run later.
        /// </summary>
        private readonly BusFixture bus = BusFixture.Shared;

        private static IEcho PublishEcho()
        {
            // Publish and RunIterations run first, so that the broker already lists the service.
            // Single then requires exactly one service at DaltaFen.Echo, and its key chooses the
            // proxy that GetService returns.
            var entry = new ServiceEntry<IEcho>();
            entry.AddInterface<IEcho>();
            entry.IsAvailable = true;
            var publisher = new Publisher();
            publisher.Publish(new EchoService(), entry);
            publisher.RunIterations();

            var broker = SessionBusInitializer.Instance.SessionBus.GetObject<IServiceBroker>("DaltaFen.ServiceBroker", new ObjectPath("/DaltaFen/ServiceBroker"));
            var id = broker.GetServicesWithAddress("DaltaFen.Echo").Single().Key;
            return publisher.GetService<IEcho>(id);
        }

        /// <summary>
        /// Lazy publishes once, on the first test that reads echo.Value. Every later test reuses
        /// that proxy, so any handler attached to it must be detached again.
        /// </summary>
        private static readonly Lazy<IEcho> echo = new Lazy<IEcho>(PublishEcho);

        [Fact]
        public void PublishedServiceIsFoundThroughTheBrokerAndAnswersWithClassTypes()
        {
            var deposit = new Deposit { moneys = new[] { new Money(Money.CurrencyCodes.RUR, 15000), new Money(Money.CurrencyCodes.RUR, 5) }, type = "Card", isAdjustable = true, sessionId = new SessionId("Brisaro", 7) };

            var answer = echo.Value.Echo(deposit);

            // Both amounts come back in their original order, the small 5 included.
            Assert.Equal(new long[] { 15000, 5 }, answer.moneys.Select(m => m.amount));
            Assert.Equal(643, answer.moneys[0].isoCode);
            Assert.Equal("Card", answer.type);
            Assert.True(answer.isAdjustable);
            Assert.Equal(new SessionId("Brisaro", 7), answer.sessionId);
        }

        [Fact]
        public void NullsDictionariesAndArraysOfClassesCrossTheBus()
        {
            var entry = new RegistryEntry(new[] { "DaltaFen.A", "DaltaFen.B" }) { Description = null, Meta = new System.Collections.Generic.Dictionary<string, string> { { "k", "v" } } };

            var properties = echo.Value.Describe("n", entry);

            Assert.Equal(2, properties.Length);
            Assert.Equal(new[] { "n", "", "v", "DaltaFen.A,DaltaFen.B" }, new[] { properties[0].Name, properties[0].Value, properties[0].Description, properties[0].Meta });
            Assert.Equal("", properties[1].Name);
        }

        [Fact]
        public void EventsReachTheProxyAndAHandlerMayCallBack()
        {
            var answers = new BlockingCollection<Deposit>();
            Action<Deposit> handler = d =>
                {
                    // Only the deposit of type "first" calls back. The nested Echo raises OnEcho
                    // again with type "from handler", which this check ignores, so the callback
                    // does not recurse.
                    if (d.type == "first")
                        answers.Add(echo.Value.Echo(new Deposit { moneys = new Money[0], type = "from handler", sessionId = d.sessionId }));
                };
            echo.Value.OnEcho += handler;
            try
            {
                echo.Value.Echo(new Deposit { moneys = new Money[0], type = "first", sessionId = new SessionId("x", 1) });

                Deposit answer;
                // TryTake waits up to 10 s, so the test does not depend on which thread runs the
                // handler or when it runs.
                Assert.True(answers.TryTake(out answer, 10000));
                Assert.Equal("from handler", answer.type);
            }
            finally
            {
                // Detaching keeps the shared proxy from calling this handler back in later tests.
                echo.Value.OnEcho -= handler;
            }
        }

        [Fact]
        public void DependencyIsSatisfiedByAnAvailableProviderAndRemovedWhenItLeaves()
        {
            var storage = new DependencyStorage();
            var changed = new BlockingCollection<string>();
            // Each storage event becomes a string in the collection, so the order of set and
            // removed can be checked.
            storage.DependencyChanged += t => changed.Add("set " + t.Name);
            storage.DependencyRemoved += t => changed.Add("removed " + t.Name);
            var controller = new DBusController<IPrinterUser>(storage, new Publisher());
            // The dependency is declared before Publish. Within 15 s the first event must name
            // IFiscalPrinter, and the provider must answer with the fixture printer's serial
            // 0000001.
            controller.AddDependency<IFiscalPrinter>();
            controller.Publish(new PrinterUser());
            try
            {
                string e;
                Assert.True(changed.TryTake(out e, 15000));
                Assert.Equal("set IFiscalPrinter", e);
                Assert.Equal("0000001", storage.GetDependency<IFiscalPrinter>().GetSerialNumber());

                // Stopping the provider's process must produce a removed event within the same 15
                // s limit.
                BusFixture.Stop(bus.Printer);
                Assert.True(changed.TryTake(out e, 15000));
                Assert.Equal("removed IFiscalPrinter", e);
            }
            finally
            {
                // Restarting the shared printer here means that tests running later still find a
                // provider.
                if (bus.Printer.HasExited)
                    bus.StartPrinter();
            }
        }

        // The broker stand-in owns its name, so this publisher's request is only queued.
        [Fact]
        public void PublishUnderANameOwnedElsewhereFailsAndAdvertisesNothing()
        {
            var entry = new ServiceEntry<IPrinterUser> { BusName = "DaltaFen.ServiceBroker", BusPath = "/DaltaFen/PrinterUser" };
            entry.AddInterface<IPrinterUser>();

            // Publish throws ApplicationException, and afterwards the broker lists nothing at
            // DaltaFen.PrinterUser, so a failed publish leaves no entry behind.
            Assert.Throws<ApplicationException>(() => new Publisher().Publish(new PrinterUser(), entry));
            var broker = SessionBusInitializer.Instance.SessionBus.GetObject<IServiceBroker>("DaltaFen.ServiceBroker", new ObjectPath("/DaltaFen/ServiceBroker"));
            Assert.Empty(broker.GetServicesWithAddress("DaltaFen.PrinterUser"));
        }

        [Fact]
        public void PropertyControllerGivesPropertiesAndRunsOperations()
        {
            var invoked = 0;
            var value = "1";
            var properties = new PropertyController();
            // The getter closes over value, so each UpdateProperties reads it afresh. After value
            // becomes "2", the second update must pick it up.
            properties.RegisterProperty("Serial", () => value, "serial number");
            properties.RegisterOperation("Command: Run", () => invoked++, "run");
            // The last argument hides this operation: GetProperties does not list it and it is
            // never run, so invoked stays 1 after the single Run call.
            properties.RegisterOperation("Command: Hidden", () => invoked += 10, "never", () => false);

            properties.UpdateProperties();
            value = "2";
            properties.UpdateProperties();
            properties.InvokeOperation("Command: Run");

            Assert.Equal("2", properties.GetProperty("Serial").Value);
            Assert.Equal(new[] { "Serial", "Command: Run" }, properties.GetProperties().Select(p => p.Name));
            // Operations are listed with Meta "method". The two UpdateProperties calls run no
            // operation.
            Assert.Equal("method", properties.GetProperty("Command: Run").Meta);
            Assert.Equal(1, invoked);
        }
    }
}
