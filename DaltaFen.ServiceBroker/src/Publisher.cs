/*
 * Publishes one service object on the shared session bus and registers it with the service broker
 * object. It then acts as this process's client of that broker. Publish claims the bus name,
 * exports the object, creates and fills a broker entry, and subscribes to broker events. Interest
 * events are filtered to this instance's entry and relayed to the caller's callback through a
 * DbusDelegateWrapper, which runs them asynchronously under syncObj. Lookups resolve entry ids to
 * addresses and return cached, intercepted proxies. Members that use the broker or the entry need
 * Publish to have run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LoggingFoundation;
using NDesk.DBus;
using DaltaFen.Foundation.Common.Infrastructure;
using DaltaFen.Foundation.Common.Infrastructure.Dbus;
using org.freedesktop.DBus;
using BusAddress = DaltaFen.ServiceBroker.Interface.BusAddress;
using IServiceBroker = DaltaFen.ServiceBroker.Interface.IServiceBroker;
using RegistryEntry = DaltaFen.ServiceBroker.Interface.RegistryEntry;
using ServiceSecurityToken = DaltaFen.ServiceBroker.Interface.ServiceSecurityToken;

namespace DaltaFen.ServiceBroker
{
    public class Publisher : IPublisher
    {
        /// <summary>
        /// Built with syncObj, the same lock the proxies use for event dispatch, so broker
        /// callbacks and service events run one at a time.
        /// </summary>
        private readonly DbusDelegateWrapper delegateWrapper;
        private ILog log = LogManager.GetLogger(typeof (Publisher));
        private readonly object syncObj = new object();
        private readonly Bus bus;

        private IServiceBroker serviceBroker;
        private RegistryEntry serviceEntry;
        private ServiceSecurityToken serviceInfo;
        private BusAddress address;

        private string serviceBrokerVersion;
        private readonly ProxyFactory factory = new ProxyFactory();
        /// <summary>
        /// Keyed by bus, path and requested type, so the same object asked for under another
        /// interface gets a separate proxy.
        /// </summary>
        private readonly IDictionary<ServiceAddress, object> cache = new Dictionary<ServiceAddress, object>();

        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public event ChangeAvailabilityDelegate OnChangingAvailability = p => { };

        public Publisher()
        {
            // The bus comes from the process-wide singleton, so all publishers in the process
            // share one connection.
            bus = SessionBusInitializer.Instance.SessionBus;
            delegateWrapper = new DbusDelegateWrapper(syncObj);
        }

        public void Dispose()
        {
            // Broker errors while unsubscribing or deleting the entry are swallowed and the
            // reference is cleared, so a second Dispose does nothing.
            if (serviceBroker != null)
            {
                try
                {
                    serviceBroker.OnServiceInterestChanged -= ServiceBrokerOnServiceInterestChanged;
                    serviceBroker.OnEntryUpdated -= ServiceBrokerOnEntryUpdated;

                    serviceBroker.DeleteEntry(serviceInfo);
                }
                catch { }

                serviceBroker = null;
            }
        }

        public int InstanceId
        {
            get { return serviceInfo.Id; }
        }

        public void RunIterations()
        {
            SessionBusInitializer.Instance.RunIterations();
        }

        public void Publish(object service, IServiceEntry serviceEntry)
        {
            var address = new BusAddress(serviceEntry.BusName, serviceEntry.BusPath);

            // Builds a RegistryEntry snapshot of the entry, so interfaces or dependencies added
            // after this point are not sent.
            Publish(service, BuildEntry(serviceEntry), address, serviceEntry.OnInterestChanged);
        }

        private RegistryEntry BuildEntry(IServiceEntry serviceEntry)
        {
            return new RegistryEntry(serviceEntry.Interfaces.ToArray())
                       {
                           State = serviceEntry.IsAvailable, 
                           Dependencies = serviceEntry.SoftDependencies.ToArray(),
                           Meta = serviceEntry.Meta
                       };
        }

        private void Publish(object service, RegistryEntry serviceEntry, BusAddress address, InterestChanged onInterestChanged)
        {
            // Adds another wrapped handler on each Publish call. The handler runs asynchronously
            // under syncObj.
            OnServiceInterestChanged += delegateWrapper.Create(onInterestChanged);

            this.address = address;
            this.serviceEntry = serviceEntry;

            // PrimaryOwner and AlreadyOwner are accepted. Any other reply, such as being queued
            // behind another owner, throws before the object is exported.
            var reply = bus.RequestName(this.address.Bus);
            if (reply != RequestNameReply.PrimaryOwner && reply != RequestNameReply.AlreadyOwner)
                throw new ApplicationException(
                    string.Format("Не удалось зарегестрировать сервис сообщений {0}", this.address.Bus));
            // The object is exported before the broker learns of the entry.
            bus.Register(new ObjectPath(this.address.Path), service);

            try
            {
                // Any failure from here on is wrapped with the bus name. The object stays exported
                // and the name stays owned.
                serviceBroker = AquireServiceBroker(bus);
                // CreateEntry yields the id that the two broker handlers compare against.
                // UpdateEntry then sends interfaces, dependencies, meta and state.
                serviceInfo = serviceBroker.CreateEntry(this.address);
                serviceBroker.OnServiceInterestChanged += ServiceBrokerOnServiceInterestChanged;
                serviceBroker.OnEntryUpdated += ServiceBrokerOnEntryUpdated;

                serviceBroker.UpdateEntry(serviceInfo, this.serviceEntry);
            }
            catch (Exception ex)
            {
                throw new ApplicationException(
                    string.Format("Не удалось зарегестрировать сервис сообщений {0}", this.address.Bus), ex);
            }
        }

        /// <summary>
        /// A cache hit returns the existing proxy. On a miss, it creates a bus proxy, wraps it with
        /// the event-redispatching proxy, and stores the wrapper.
        /// </summary>
        public T GetService<T>(string busName, string path) where T : class
        {
            var address = new ServiceAddress(busName, path, typeof(T));

            object cachedService;
            if(cache.TryGetValue(address, out cachedService))
                return (T) cachedService;

            var proxy = bus.GetObject<T>(busName, new ObjectPath(path));

            var interceptedProxy = factory.Create(proxy, syncObj);

            cache[address] = interceptedProxy;

            return interceptedProxy;
        }

        public T GetService<T>(BusAddress address) where T : class
        {
            return GetService<T>(address.Bus, address.Path);
        }

        /// <summary>
        /// An empty bus name in the broker's reply means no usable address, so this returns null.
        /// Any exception is logged and also turned into null, so callers such as DependencyInfo
        /// treat a failed lookup as an absent service.
        /// </summary>
        public T GetService<T>(int id) where T : class
        {
            try
            {
                var address = GetServiceAddress(id);

                if (string.IsNullOrEmpty(address.Bus))
                    return null;
                
                return GetService<T>(address);
            }
            catch (Exception ex)
            {
                log.Error("Could not get service [" + typeof (T) + "] with Id = " + id, ex);

                return null;
            }
        }

        /// <summary>
        /// Returns the raw bus object, neither cached nor wrapped.
        /// </summary>
        public object GetService(string busName, string path)
        {
            return bus.GetObject(busName, new ObjectPath(path));
        }

        public IDictionary<int, BusAddress> GetService(string interfaceName)
        {
            return serviceBroker.GetServicesWithAddress(interfaceName);
        }

        public IDictionary<int, BusAddress> GetService<T>()
        {
            return GetService(typeof (T));
        }

        public IDictionary<int, BusAddress> GetService(Type type)
        {
            // The type is turned into its D-Bus interface name before the broker is asked.
            return GetService(DbusNameBuilder.GetInterfaceNameFor(type));
        }

        public BusAddress GetServiceAddress(int id)
        {
            return serviceBroker.GetServiceAddress(id);
        }

        public RegistryEntry GetServiceEntry(int id)
        {
			return serviceBroker.GetServiceInfo(id);
        }

        public event InterestChanged OnServiceInterestChanged;

        /// <summary>
        /// The broker raises this for every entry, and only events aimed at this instance's entry
        /// pass. The broker's first argument, the other entry's id, is forwarded as the entryId of
        /// InterestChanged.
        /// </summary>
        private void ServiceBrokerOnServiceInterestChanged(int id, bool state, string interfaceName, int entryId)
        {
            if (OnServiceInterestChanged != null && serviceInfo.Id == entryId)
                OnServiceInterestChanged(state, interfaceName, id);
        }

        /// <summary>
        /// The getter reads the last known entry, which ServiceBrokerOnEntryUpdated may replace.
        /// </summary>
        public bool Available
        {
            get { return serviceEntry.State; }
            set
            {
                // An unchanged value returns here, so the broker is not contacted and
                // OnChangingAvailability does not fire.
                if (serviceEntry.State == value)
                    return;

                serviceEntry.State = value;
                // The whole entry is resent to the broker, not just the state.
                serviceBroker.UpdateEntry(serviceInfo, serviceEntry);
                OnChangingAvailability(value);
            }
        }

        public void SetDependencies(string[] soft)
        {
            serviceEntry.Dependencies = soft;
            serviceBroker.UpdateEntry(serviceInfo, serviceEntry);
        }

        public void SetDependencies(Type[] soft)
        {
            // Each type is converted to its D-Bus interface name, and the whole list then replaces
            // the previous one.
            var stringSoft = soft.Select(DbusNameBuilder.GetInterfaceNameFor).ToArray();
            this.SetDependencies(stringSoft);
        }

        public string ServiceBrokerVersion
        {
            get
            {
                // The version is fetched from the broker once and cached for later calls.
                lock (syncObj)
                {
                    if (serviceBrokerVersion == null)
                    {
                        serviceBrokerVersion = serviceBroker.GetVersion();
                    }
                }
                return serviceBrokerVersion;
            }
        }

        private IServiceBroker AquireServiceBroker(Connection connection)
        {
            // The broker is looked up at a fixed bus name and object path.
            return connection.GetObject<IServiceBroker>(
                "DaltaFen.ServiceBroker", new ObjectPath("/DaltaFen/ServiceBroker"));
        }

        private void ServiceBrokerOnEntryUpdated(int id)
        {
            // Update notices for other entries are ignored. Refreshing this instance's entry keeps
            // Available and SetDependencies working on the broker's current copy.
            if (id == serviceInfo.Id)
            {
                serviceEntry = serviceBroker.GetServiceInfo(id);
            }
        }
    }
}
