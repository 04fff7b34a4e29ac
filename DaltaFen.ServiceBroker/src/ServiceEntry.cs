/*
 * Mutable description of a service to publish, typed by T to derive its default bus name and
 * object path. Interfaces and soft dependencies are kept as ordered lists of D-Bus interface
 * names, and duplicates are rejected. Meta starts empty. DBusController fills the entry and
 * Publisher reads it when publishing.
 */
using System.Collections.Generic;
using DaltaFen.Foundation.Common.Infrastructure.Dbus;

namespace DaltaFen.ServiceBroker
{
    public class ServiceEntry<T> : IServiceEntry
    {
        /// <summary>
        /// Called when the broker reports a change of interest. DBusController supplies its
        /// dispatcher here.
        /// </summary>
        public InterestChanged OnInterestChanged { get; set; }

        public IEnumerable<string> Interfaces
        {
            // Returns the list itself, not a copy, so later additions show up in later reads.
            get { return interfaces; }
        }

        public IEnumerable<string> SoftDependencies
        {
            get { return softDependencies; }
        }

        public IDictionary<string, string> Meta { get; private set; }

        public bool IsAvailable { get; set; }
        public string BusName { get; set; }

        public string BusPath { get; set; }

        /// <summary>
        /// Uses a no-op interest callback.
        /// </summary>
        public ServiceEntry() : this((state, interfaceName, entryId) => { }) { }

        private readonly List<string> interfaces = new List<string>();
        private readonly List<string> softDependencies = new List<string>();

        public ServiceEntry(InterestChanged onInterestChanged)
        {
            OnInterestChanged = onInterestChanged;
            // These are only defaults. DBusController's BusName and BusPath setters overwrite
            // them.
            BusName = DbusNameBuilder.GetBusNameFor<T>();
            BusPath = DbusNameBuilder.GetPathFor<T>();
            Meta = new Dictionary<string, string>();
        }

        public void AddInterface<TInterface>()
        {
            AddInterface(typeof(TInterface));
        }

        public void AddInterface(System.Type interfaceType)
        {
            AddInterface(DbusNameBuilder.GetInterfaceNameFor(interfaceType));
        }

        public void AddInterface(string interfaceName)
        {
            // Every overload ends here, so adding by type and then by the derived name also
            // throws.
            if (interfaces.Contains(interfaceName))
                throw new System.InvalidOperationException("Entry already contains same interface [" + interfaceName + "]");

            interfaces.Add(interfaceName);
        }

        public void AddSoftDependency<TDependency>()
        {
            AddSoftDependency(typeof(TDependency));
        }

        public void AddSoftDependency(System.Type dependencyType)
        {
            AddSoftDependency(DbusNameBuilder.GetInterfaceNameFor(dependencyType));
        }

        public void AddSoftDependency(string dependencyName)
        {
            // Same duplicate rule as interfaces. This makes a repeated AddDependency in
            // DBusController throw.
            if (softDependencies.Contains(dependencyName))
                throw new System.InvalidOperationException(
                    "Entry already contains soft dependency [" + dependencyName + "]");

            softDependencies.Add(dependencyName);
        }
    }
}
