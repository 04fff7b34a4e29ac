/*
 * Fixed D-Bus bus name and object path for the service broker.
 */
namespace DaltaFen.ServiceBroker.Interface
{
    public class Address
    {
        public const string BusName = "DaltaFen.ServiceBroker";
        public const string Path = "/DaltaFen/ServiceBroker";
    }
}
