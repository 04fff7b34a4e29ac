/*
 * Pairs a D-Bus bus name with an object path; the empty constructor leaves both null.
 */
namespace DaltaFen.ServiceBroker.Interface
{
    public class BusAddress
    {
        public string Bus;
        public string Path;

        public BusAddress ()
        {
        }

        public BusAddress (string bus, string path)
        {
            Bus  = bus;
            Path = path;
        }
        
    }
}
