/*
 * Checks that the shared program has started and published itself: its service menu is available,
 * it reports its service name, it has sent a startup SRV request with sub 03, and its log shows
 * the device start. It then asks the service broker on the D-Bus session bus about four service
 * names.
 */
using System.IO;
using System.Linq;
using DaltaFen.ServiceBroker;
using DaltaFen.ServiceBroker.Interface;
using NDesk.DBus;
using Xunit;

namespace DaltaFen.Tests.Program
{
    [Collection("Permanent program")]
    public class StartTests
    {
        private readonly PermanentProgram program;

        public StartTests(PermanentProgram program)
        {
            this.program = program;
        }

        [Fact]
        public void ProgramStartsPublishedAndTurnsAvailable()
        {
            Assert.True(program.ServiceMenu.ServiceAvailable);
            Assert.Equal("BrisaroCardAcceptor", program.MoneyCollector.GetServiceName());
            Assert.Contains(program.TerminalRequests("SRV"), l => l.Contains("sub=03"));
            Assert.Contains("StartBrisaroPaymentDevice", File.ReadAllText(program.ProgramLog));

            var broker = SessionBusInitializer.Instance.SessionBus.GetObject<IServiceBroker>("DaltaFen.ServiceBroker", new ObjectPath("/DaltaFen/ServiceBroker"));
            foreach (var name in new[] { "DaltaFen.MoneyCollector", "DaltaFen.CardAcceptor15", "DaltaFen.ServiceMenu", "DaltaFen.BrisaroPresenter" })
            {
                var entries = broker.GetServicesWithAddress(name);
                // Single throws unless exactly one entry is registered under the name, and its key
                // must be positive.
                Assert.True(entries.Single().Key > 0, name);
                // The service's state must be true, which is looked up by that same key.
                Assert.True(broker.GetServiceInfo(entries.Single().Key).State, name);
            }
        }
    }
}
