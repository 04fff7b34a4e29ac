/*
 * Runs a delegate on a background task through AsyncRunner, so Invoke returns before the delegate
 * has run.
 */
using System;
using DaltaFen.Foundation.Common.Infrastructure;
using DaltaFen.Foundation.Common.Utils;

namespace DaltaFen.ServiceBroker
{
    public class AsyncMethodInvoker : IMethodInvoker
    {
        private readonly object syncObj;

        public AsyncMethodInvoker(object syncObj)
        {
            this.syncObj = syncObj;
        }

        public void Invoke(Delegate del, object[] args)
        {
            AsyncRunner.Run(() =>
                                {
                                    // The lock is taken inside the task, so invocations that share
                                    // one lock object run one at a time; args go to DynamicInvoke
                                    // and must match the delegate's parameters.
                                    lock (syncObj)
                                        del.DynamicInvoke(args);
                                });
        }
    }
}
