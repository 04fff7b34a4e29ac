/*
 * Static helpers that start a delegate through BeginInvoke with no callback or state, for zero,
 * one or two arguments; the private constructor keeps the class from being instantiated.
 */
namespace DaltaFen.Facet.AdapterInterface
{
    using System;

    public class InvocationHandler
    {
        private InvocationHandler()
        {
        }

        public static void CallAsync(InvokationDelegate action)
        {	  
            // The IAsyncResult is discarded, so callers cannot wait for completion or read a
            // result.
            action.BeginInvoke(null, null);
        }

        public static void CallAsync<T0>(Action<T0> action, T0 arg0)
        {
            action.BeginInvoke(arg0, null, null);
        }

        public static void CallAsync<T0, T1>(Action<T0, T1> action, T0 arg0, T1 arg1)
        {
            action.BeginInvoke(arg0, arg1, null, null);
        }
    }
}
