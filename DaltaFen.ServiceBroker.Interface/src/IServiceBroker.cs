/*
 * Declares the broker's D-Bus interface. CreateEntry registers a bus address and returns a token,
 * which the caller later passes to UpdateEntry or DeleteEntry to change or remove that entry.
 * Lookups return integer service ids, alone or mapped to addresses or full entries, and the string
 * overloads narrow the result by interface name. Events report entry creation, update and deletion
 * by id.
 */
using System.Collections.Generic;

using NDesk.DBus;

namespace DaltaFen.ServiceBroker.Interface {
    
    public delegate void ServiceChanged (int id);
    public delegate void ServiceInterestChanged (int depId, bool depState, string depInterfaceName, int id);
    public delegate void ServiceSatisfactionChanged (int id, bool state);
    
    /// <summary>
    /// The D-Bus interface name, which matches Address.BusName.
    /// </summary>
    [Interface ("DaltaFen.ServiceBroker")]
    public interface IServiceBroker {

        string GetVersion ();
        
        //Methods to manage the registry entries
        ServiceSecurityToken CreateEntry (BusAddress address);
        bool UpdateEntry (ServiceSecurityToken serviceSecurityToken, RegistryEntry newEntry);
        void DeleteEntry (ServiceSecurityToken service);
        
        //Methods to retrieve the registry entries
        int [] GetServices ();
        int [] GetServices (string interfaceName);
        
        IDictionary <int, BusAddress> GetServicesWithAddress ();
        IDictionary <int, BusAddress> GetServicesWithAddress (string interfaceName);
        
        IDictionary <int, RegistryEntry> GetServicesWithInfo ();
        IDictionary <int, RegistryEntry> GetServicesWithInfo (string interfaceName);
        
        BusAddress GetServiceAddress (int id);
        RegistryEntry GetServiceInfo (int id);
        
        //Signals
        event ServiceChanged OnEntryCreated;
        event ServiceChanged OnEntryUpdated;
        event ServiceChanged OnEntryDeleted;
        event ServiceInterestChanged OnServiceInterestChanged;
        
    }
    
}
