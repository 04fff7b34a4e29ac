/*
 * Reports whether something is available and raises AvailabilityChanged with the new state.
 */
namespace DaltaFen.Foundation.Common.Infrastructure
{
    public delegate void AvailabilityChangedHandler(bool isAvaliable);

    public interface INotifyAvailabilityChanged
    {
        event AvailabilityChangedHandler AvailabilityChanged;

        bool IsAvailable { get; }
    }
}
