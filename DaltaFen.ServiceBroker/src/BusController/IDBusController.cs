/*
 * Contract for configuring and publishing a service of type T: its bus location, exposed
 * interfaces and watched dependencies, its availability, and starting the bus loop.
 */
using System;

namespace DaltaFen.ServiceBroker.BusController
{
    public interface IDBusController<T>
    {
        string BusPath { get; set; }
        string BusName { get; set; }

        void AddInterface<TInterface>();
        void AddDependency<TDependency>() where TDependency : class;
        void AddDependency<TDependency>(Action<TDependency> onSatisfied, Action<TDependency> onUnsatisfied)
            where TDependency : class;

        void SetAvailabilityTo(bool value);

        void Publish(T service);

        void RunIterations();
    }
}
