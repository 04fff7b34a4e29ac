/*
 * Publishes a service object on the bus and registers it with the service broker. It also looks up
 * other services by entry id, address or interface name. Availability and soft dependencies can be
 * changed afterwards on the registered entry.
 */
using System;
using System.Collections.Generic;
using BusAddress = DaltaFen.ServiceBroker.Interface.BusAddress;
using RegistryEntry = DaltaFen.ServiceBroker.Interface.RegistryEntry;

namespace DaltaFen.ServiceBroker
{
    /// <summary>
    /// Called with the new availability after it has been sent to the broker.
    /// </summary>
    public delegate void ChangeAvailabilityDelegate(bool state);

    public interface IPublisher
    {
        string ServiceBrokerVersion { get; }

        /// <summary>
        /// Raised with the other entry's id when the broker reports a change of interest in this
        /// instance's entry.
        /// </summary>
        event InterestChanged OnServiceInterestChanged;

        void Dispose();
        int InstanceId { get; }
        bool Available { get; set; }

        void RunIterations();

        void Publish(object service, IServiceEntry serviceEntry);

        object GetService(string busName, string path);
        T GetService<T>(int id) where T : class;
        T GetService<T>(string busName, string path) where T : class;
        T GetService<T>(BusAddress address) where T : class;
        /// <summary>
        /// Maps broker entry ids to the bus addresses of services that implement the named
        /// interface.
        /// </summary>
        IDictionary<int, BusAddress> GetService(string interfaceName);
        IDictionary<int, BusAddress> GetService<T>();
        RegistryEntry GetServiceEntry(int id);
        BusAddress GetServiceAddress(int id);

        /// <summary>
        /// Replaces the whole list of soft dependencies on the registered entry.
        /// </summary>
        void SetDependencies(string[] soft);
        void SetDependencies(Type[] soft);
    }
}
