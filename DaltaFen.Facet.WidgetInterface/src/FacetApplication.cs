/*
 * Routes actions onto a process-wide SynchronizationContext that SetContext stores. Synchronized
 * waits until the action has run, while Post queues it and returns. Until a context is set, both
 * run the action at once on the caller's thread. When an action is marshaled and throws, the
 * exception is caught and handed to OnException with the widget name in the message.
 */
using System;
using System.Threading;

namespace DaltaFen.Facet.WidgetInterface
{
    public static class FacetApplication
    {
        public static void SetContext(SynchronizationContext ctx)
        {
            syncContext = ctx;
        }

        /// <summary>
        /// Uses Send, so the caller blocks until the action has run on the context. Without a
        /// context, exceptions reach the caller directly instead of OnException.
        /// </summary>
        public static void Synchronized(Action action, string name)
        {
            if (syncContext == null)
            {
                action();
                return;
            }
            syncContext.Send(x =>
                                 {
                                     try
                                     {
                                         action();
                                     }
                                     catch (Exception e)
                                     {
                                         OnException("Could not execute synchronous action in widget " + name, e);
                                     }
                                 }, null);
        }

        /// <summary>
        /// Uses Post, so with a context set this returns before the action runs.
        /// </summary>
        public static void Post(Action action, string name)
        {
            if (syncContext == null)
            {
                action();
                return;
            }
            syncContext.Post(x =>
                                 {
                                     try
                                     {
                                         action();
                                     }
                                     catch (Exception e)
                                     {
                                         OnException("Could not post synchronous action in widget " + name, e);
                                     }
                                 }, null);
        }

        private static SynchronizationContext syncContext;

        /// <summary>
        /// A public, replaceable handler; the default does nothing with the message or exception.
        /// </summary>
        public static Action<string, Exception> OnException = (message, exception) => { };
    }
}
