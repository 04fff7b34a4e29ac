/*
 * Gives DelegateWrapper an AsyncMethodInvoker that locks on the supplied object, or on a new
 * private object by default.
 */
using DaltaFen.Foundation.Common.Utils;

namespace DaltaFen.ServiceBroker
{
    public class DbusDelegateWrapper : DelegateWrapper
    {
        public DbusDelegateWrapper() : base(new AsyncMethodInvoker(new object()))
        {
        }

        public DbusDelegateWrapper(object syncObj) : base(new AsyncMethodInvoker(syncObj))
        {
        }
    }
}
