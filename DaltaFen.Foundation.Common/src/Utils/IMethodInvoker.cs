/*
 * Invokes a delegate with the given argument array.
 */
using System;

namespace DaltaFen.Foundation.Common.Utils
{
    public interface IMethodInvoker
    {
        void Invoke(Delegate del, object[] args );
    }
}
