/*
 * Receives satisfied and unsatisfied notifications, per provider entry id, for one dependency
 * interface.
 */
namespace DaltaFen.ServiceBroker.BusController
{
    public interface IDependencyInfo
    {
        string InterfaceName { get; }

        void OnSatisfied(int entryid);
        void OnUnsatisfied(int entryid);
    }
}
