/*
 * A member-less interface that carries the DaltaFenInterface attribute.
 */
using DaltaFen.Foundation.Common.Infrastructure.Dbus;

namespace DaltaFen.Foundation.SuspendableServiceInterface
{
    [DaltaFenInterface(typeof(ISuspendable))]
    public interface ISuspendable
    {
    }
}
