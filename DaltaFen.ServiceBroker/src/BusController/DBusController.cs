/*
 * Sets up one published service and tracks the remote services it depends on. Interfaces and soft
 * dependencies are collected into a ServiceEntry, which an IPublisher turns into a broker entry
 * when Publish is called, so they should be added before Publish. The publisher reports changes of
 * interest back through the entry's callback, OnServiceInterestChanged here. That handler routes
 * each change to the DependencyInfo registered under the interface name. DependencyInfo fetches
 * the provider's proxy by entry id, keeps it per id, runs the user callbacks and updates the
 * dependency storage.
 */
using System;
using System.Collections.Generic;
using LoggingFoundation;
using DaltaFen.Foundation.Common.Infrastructure;
using DaltaFen.Foundation.Common.Infrastructure.Dbus;

namespace DaltaFen.ServiceBroker.BusController
{
    public class DBusController<T> : IDBusController<T>
    {
        private readonly IDependencyStorage dependencyStorage;
        private readonly ServiceEntry<T> serviceEntry;
        private readonly IPublisher publisher;
        private ILog log = LogManager.GetLogger(typeof(Publisher));

        public string BusPath
        {
            get { return serviceEntry.BusPath; }
            set { serviceEntry.BusPath = value; }
        }

        public string BusName
        {
            get { return serviceEntry.BusName; }
            set { serviceEntry.BusName = value; }
        }

        /// <summary>
        /// Without the flag, the service is published as unavailable.
        /// </summary>
        public DBusController(IDependencyStorage dependencyStorage, IPublisher publisher) : this(dependencyStorage, publisher, false) { }

        /// <summary>
        /// Keyed by the dependency's D-Bus interface name, the same name that is sent to the broker
        /// as a soft dependency.
        /// </summary>
        private readonly IDictionary<string, IDependencyInfo> dependencies = new Dictionary<string, IDependencyInfo>();
        /// <summary>
        /// Guards the entry and the dependency map against interest callbacks that arrive on other
        /// threads while dependencies are being added.
        /// </summary>
        private readonly object syncObj = new object();

        public DBusController(IDependencyStorage dependencyStorage, IPublisher publisher, bool isAvailable)
        {
            this.dependencyStorage = dependencyStorage;
            this.publisher = publisher;
            // The entry carries this controller's handler, and Publisher subscribes it to broker
            // interest events during Publish.
            serviceEntry = new ServiceEntry<T>(OnServiceInterestChanged);
            serviceEntry.IsAvailable = isAvailable;
        }

        public void Publish(T service)
        {
            publisher.Publish(service, serviceEntry);
        }

        public void RunIterations()
        {
            publisher.RunIterations();
        }
        
        /// <summary>
        /// Goes through the publisher, which sends the change to the broker only if the state
        /// actually differs.
        /// </summary>
        public void SetAvailabilityTo(bool value)
        {
            publisher.Available = value;
        }

        public void AddInterface<TInterface>()
        {
            lock (syncObj)
                serviceEntry.AddInterface<TInterface>();
        }

        public void AddDependency<TDependency>() where TDependency : class
        {
            // Uses no-op callbacks, so the dependency is still tracked and placed in storage, but
            // nothing else is notified.
            AddDependency<TDependency>(p => { }, p => { });
        }

        public void AddDependency<TDependency>(Action<TDependency> onSatisfied, Action<TDependency> onUnsatisfied)
            where TDependency : class
        {
            lock (syncObj)
            {
                var dependency = new DependencyInfo<TDependency>(publisher, dependencyStorage, onSatisfied, onUnsatisfied);
                // The map is assigned before AddSoftDependency runs, so adding the same dependency
                // type twice replaces the map entry and then throws from the ServiceEntry.
                dependencies[dependency.InterfaceName] = dependency;
                serviceEntry.AddSoftDependency(dependency.InterfaceName);
            }
        }

        /// <summary>
        /// entryid identifies the provider's broker entry, not this service's entry. Notifications
        /// for interface names that have no registered dependency are ignored. State true means the
        /// provider is satisfied, and false means it is unsatisfied.
        /// </summary>
        private void OnServiceInterestChanged(bool state, string interfacename, int entryid)
        {
            lock (syncObj)
            {
                if (!dependencies.ContainsKey(interfacename))
                    return;

                if (state)
                {
                    log.DebugFormat("Call OnSatisfied for interface {0}, entry id {1}", interfacename, entryid);
                    dependencies[interfacename].OnSatisfied(entryid);
                }
                else
                    dependencies[interfacename].OnUnsatisfied(entryid);
            }
        }
    }

    /// <summary>
    /// Holds the live providers of one dependency interface, keyed by broker entry id. An id is in
    /// serviceIdList exactly when its proxy is in services.
    /// </summary>
    public class DependencyInfo<T> : IDependencyInfo where T : class
    {
        private readonly IPublisher publisher;
        private readonly IDependencyStorage dependencyStorage;
        private readonly Action<T> onSatisfied;
        private readonly Action<T> onUnsatisfied;

        public string InterfaceName { get; private set; }

        private readonly List<int> serviceIdList = new List<int>();
        private readonly IDictionary<int, T> services = new Dictionary<int, T>();

        public DependencyInfo(IPublisher publisher, 
                              IDependencyStorage dependencyStorage, 
                              Action<T> onSatisfied, 
                              Action<T> onUnsatisfied)
        {
            // This name is the key that links broker notifications back to this object.
            InterfaceName = typeof(T).GetDaltaFenInterfaceName();
            this.publisher = publisher;
            this.dependencyStorage = dependencyStorage;
            this.onSatisfied = onSatisfied;
            this.onUnsatisfied = onUnsatisfied;
        }

        public void OnSatisfied(int entryid)
        {
            // A provider id that is already known is skipped, so onSatisfied fires at most once
            // per id until that id is unsatisfied.
            if (serviceIdList.Contains(entryid))
                return;

            // The publisher returns null when the lookup fails or the id is unknown. In that case
            // nothing is recorded and the storage is left unchanged.
            GetService(entryid);

            T service;
            if (services.TryGetValue(entryid, out service))
                dependencyStorage.SetDependency(service);
        }

        public void OnUnsatisfied(int entryid)
        {
            if (!serviceIdList.Contains(entryid)) return;
            
            // Unknown ids return early, so a provider that was never fetched gets no unsatisfied
            // callback.
            if (services[entryid] != null)
                onUnsatisfied(services[entryid]);

            services.Remove(entryid);
            serviceIdList.Remove(entryid);

            // The dependency leaves storage only when the last provider goes. For example, with
            // providers 3 and 5, unsatisfying 3 keeps it and then unsatisfying 5 removes it.
            if (serviceIdList.Count == 0)
                dependencyStorage.RemoveDependency<T>();
        }

        /// <summary>
        /// The id is recorded and the proxy stored before onSatisfied runs, so the callback can
        /// rely on the provider being tracked.
        /// </summary>
        private void GetService(int id)
        {
            var service = publisher.GetService<T>(id);

            if (service != null)
            {
                if (!serviceIdList.Contains(id))
                    serviceIdList.Add(id);

                services[id] = service;
                onSatisfied(service);
            }
        }
    }
}
