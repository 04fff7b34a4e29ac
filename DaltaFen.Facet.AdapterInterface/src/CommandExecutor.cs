/*
 * Runs a command on a thread-pool thread and hands the Action it returns to the facet
 * synchronization context, sending failures through the same context.
 */
namespace DaltaFen.Facet.AdapterInterface
{
    using System;
    using System.Threading;
    using DaltaFen.Facet.WidgetInterface;

    public class CommandExecutor : ICommandExecutor
    {
        private readonly IFacetSynchronizationContext syncContext;

        public CommandExecutor(IFacetSynchronizationContext syncContext)
        {
            this.syncContext = syncContext;
        }

        /// <summary>
        /// Without a handler, exceptions are still caught but passed to an empty callback, so they
        /// are dropped.
        /// </summary>
        public void Execute(Func<Action> action)
        {
            this.Execute(action, _ => {});
        }

        /// <summary>
        /// The Func runs in the background and returns the Action to post; only that returned
        /// Action goes through syncContext.Post, and Execute returns as soon as the work item is
        /// queued.
        /// </summary>
        public void Execute(Func<Action> action, Action<Exception> onException)
        {
            ThreadPool.QueueUserWorkItem((_) =>
                                             {
                                                 try
                                                 {
                                                     var uiAction = action.Invoke();
                                                     this.syncContext.Post(uiAction);
                                                 }
                                                 catch (Exception exc)
                                                 {
                                                     // Catches failures of the command itself or of the
                                                     // Post call; an exception thrown later by the posted
                                                     // uiAction is not caught here. onException is posted
                                                     // too, so it runs wherever Post dispatches.
                                                     this.syncContext.Post(() => { onException.Invoke(exc); });
                                                 }
                                             });
        }
    }
}
