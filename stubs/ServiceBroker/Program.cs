// Stand-in for the DaltaFen.ServiceBroker service, which is not in the repository: a console
// program that owns DaltaFen.ServiceBroker on the session bus, exports IServiceBroker (016) at
// /DaltaFen/ServiceBroker and prints "ServiceBroker ready" once it owns the name.
using System;
using DaltaFen.ServiceBroker.Interface;
using NDesk.DBus;
using org.freedesktop.DBus;

namespace ServiceBroker
{
    public delegate void NameOwnerChangedHandler(string name, string oldOwner, string newOwner);

    /// <summary>The one signal of the bus daemon the broker listens to.</summary>
    [Interface("org.freedesktop.DBus")]
    public interface IBusDaemon
    {
        event NameOwnerChangedHandler NameOwnerChanged;
    }

    public static class Program
    {
        public static int Main()
        {
            // Same default as 017 SessionBusInitializer.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DBUS_SESSION_BUS_ADDRESS")))
                Environment.SetEnvironmentVariable("DBUS_SESSION_BUS_ADDRESS", "tcp:host=localhost,port=12434");

            Bus bus = Bus.GetSessionBus();
            var broker = new Broker();
            bus.Register(new ObjectPath(Address.Path), broker);
            var daemon = bus.GetObject<IBusDaemon>("org.freedesktop.DBus", new ObjectPath("/org/freedesktop/DBus"));
            daemon.NameOwnerChanged += broker.OnNameOwnerChanged;

            if (bus.RequestName(Address.BusName) != RequestNameReply.PrimaryOwner)
            {
                Console.Error.WriteLine("ServiceBroker: the name {0} is already owned", Address.BusName);
                return 1;
            }
            Console.WriteLine("ServiceBroker ready");
            try
            {
                while (true)
                    bus.Iterate();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("ServiceBroker: lost the bus: " + ex.Message);
                return 1;
            }
        }
    }
}
