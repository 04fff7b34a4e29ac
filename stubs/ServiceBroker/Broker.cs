// Stand-in for the registry of the DaltaFen.ServiceBroker service: entries with
// ids and secret keys, whole-entry updates checked by Id and Key, entries dropped when their bus
// name loses its owner, and one OnServiceInterestChanged per change of a (consumer, provider,
// interface) pair's satisfaction. OnEntryUpdated is never emitted.
using System;
using System.Collections.Generic;
using System.Linq;
using DaltaFen.ServiceBroker.Interface;

namespace ServiceBroker
{
    public class Broker : IServiceBroker
    {
        private sealed class Entry
        {
            public string Key;
            public BusAddress Address;
            public RegistryEntry Info = new RegistryEntry();
        }

        private readonly object sync = new object();
        private readonly Dictionary<int, Entry> entries = new Dictionary<int, Entry>();
        // Satisfied pairs as (consumer id, provider id, interface name).
        private HashSet<Tuple<int, int, string>> satisfied = new HashSet<Tuple<int, int, string>>();
        private int lastId;

        public event ServiceChanged OnEntryCreated;
        public event ServiceChanged OnEntryUpdated;
        public event ServiceChanged OnEntryDeleted;
        public event ServiceInterestChanged OnServiceInterestChanged;

        public string GetVersion()
        {
            return "1.0";
        }

        public ServiceSecurityToken CreateEntry(BusAddress address)
        {
            lock (sync)
            {
                var token = new ServiceSecurityToken(++lastId, Guid.NewGuid().ToString("N"));
                entries[token.Id] = new Entry { Key = token.Key, Address = address };
                Console.WriteLine("CreateEntry {0} {1} {2}", token.Id, address.Bus, address.Path);
                return token;
            }
        }

        public bool UpdateEntry(ServiceSecurityToken serviceSecurityToken, RegistryEntry newEntry)
        {
            lock (sync)
            {
                Entry entry = Find(serviceSecurityToken);
                if (entry == null)
                    return false;
                entry.Info = newEntry;
                Console.WriteLine("UpdateEntry {0} State={1} Interfaces=[{2}] Dependencies=[{3}]", serviceSecurityToken.Id,
                    newEntry.State, string.Join(",", newEntry.Interfaces), string.Join(",", newEntry.Dependencies));
                UpdateInterest();
                return true;
            }
        }

        public void DeleteEntry(ServiceSecurityToken service)
        {
            lock (sync)
            {
                if (Find(service) == null)
                    return;
                Remove(new[] { service.Id }, "DeleteEntry");
            }
        }

        /// <summary>Drops the entries of a bus name whose owner left or changed.</summary>
        public void OnNameOwnerChanged(string name, string oldOwner, string newOwner)
        {
            if (oldOwner == "")
                return;
            lock (sync)
            {
                int[] ids = entries.Where(e => e.Value.Address.Bus == name).Select(e => e.Key).ToArray();
                if (ids.Length > 0)
                    Remove(ids, "OwnerLost " + name);
            }
        }

        public int[] GetServices()
        {
            lock (sync)
                return entries.Keys.OrderBy(id => id).ToArray();
        }

        public int[] GetServices(string interfaceName)
        {
            lock (sync)
                return Providing(interfaceName).Select(e => e.Key).ToArray();
        }

        public IDictionary<int, BusAddress> GetServicesWithAddress()
        {
            return GetServicesWithAddress(null);
        }

        public IDictionary<int, BusAddress> GetServicesWithAddress(string interfaceName)
        {
            lock (sync)
                return Providing(interfaceName).ToDictionary(e => e.Key, e => e.Value.Address);
        }

        public IDictionary<int, RegistryEntry> GetServicesWithInfo()
        {
            return GetServicesWithInfo(null);
        }

        public IDictionary<int, RegistryEntry> GetServicesWithInfo(string interfaceName)
        {
            lock (sync)
                return Providing(interfaceName).ToDictionary(e => e.Key, e => e.Value.Info);
        }

        public BusAddress GetServiceAddress(int id)
        {
            lock (sync)
            {
                Entry entry;
                return entries.TryGetValue(id, out entry) ? entry.Address : new BusAddress("", "/");
            }
        }

        public RegistryEntry GetServiceInfo(int id)
        {
            lock (sync)
            {
                Entry entry;
                return entries.TryGetValue(id, out entry) ? entry.Info : new RegistryEntry();
            }
        }

        private IEnumerable<KeyValuePair<int, Entry>> Providing(string interfaceName)
        {
            return entries.Where(e => interfaceName == null || e.Value.Info.Interfaces.Contains(interfaceName)).OrderBy(e => e.Key);
        }

        private Entry Find(ServiceSecurityToken token)
        {
            Entry entry;
            return token != null && entries.TryGetValue(token.Id, out entry) && entry.Key == token.Key ? entry : null;
        }

        private void Remove(int[] ids, string reason)
        {
            foreach (int id in ids)
            {
                entries.Remove(id);
                Console.WriteLine("{0}: removed entry {1}", reason, id);
            }
            UpdateInterest();
        }

        /// <summary>Recomputes the satisfied pairs and signals each pair whose satisfaction changed.</summary>
        private void UpdateInterest()
        {
            var now = new HashSet<Tuple<int, int, string>>(
                from consumer in entries
                from dependency in consumer.Value.Info.Dependencies.Distinct()
                from provider in entries
                where provider.Key != consumer.Key && provider.Value.Info.State && provider.Value.Info.Interfaces.Contains(dependency)
                select Tuple.Create(consumer.Key, provider.Key, dependency));
            foreach (Tuple<int, int, string> lost in satisfied.Where(p => !now.Contains(p)).ToList())
                Raise(lost, false);
            foreach (Tuple<int, int, string> gained in now.Where(p => !satisfied.Contains(p)).ToList())
                Raise(gained, true);
            satisfied = now;
        }

        private void Raise(Tuple<int, int, string> pair, bool state)
        {
            Console.WriteLine("OnServiceInterestChanged provider={0} {1} {2} consumer={3}", pair.Item2, state, pair.Item3, pair.Item1);
            ServiceInterestChanged handler = OnServiceInterestChanged;
            if (handler != null)
                handler(pair.Item2, state, pair.Item3, pair.Item1);
        }
    }
}
