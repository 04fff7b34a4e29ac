/*
 * Receives published data of type T through Handle.
 */
namespace DaltaFen.Foundation.Common.Infrastructure.EventAggregator
{
    public interface IEventHandler<T>
    {
        void Handle(T data);
    }
}
