/*
 * Runs a command's work on a background thread, then hands the returned continuation, or any
 * exception, back to the synchronization context captured when Execute was called.
 */
using System;
using System.ComponentModel;
using System.Threading;
using DaltaFen.Foundation.Common;

namespace DaltaFen.Foundation.Presentation.WinForms
{
    public class CommandExecutor : ICommandExecutor
    {
        /// <summary>
        /// Stays true while the continuation or error handler runs, because the worker thread is
        /// blocked in Send until they finish.
        /// </summary>
        public bool IsInProgress => thread != null && thread.IsAlive;

        public void Execute(Func<Action> action, Action<Exception> onException)
        {
            if (IsInProgress)
            {
                throw new InvalidOperationException("Command executor is already in progress");
            }

            var ctx = AsyncOperationManager.SynchronizationContext;

            thread = new Thread(o =>
            {
                try
                {
                    var result = action();
                    ctx.Send(x => result(), null);
                }
                catch (Exception exc)
                {
                    ctx.Send(x => onException(exc), null);
                }
            }) {IsBackground = true};

            thread.Start();
        }

        private Thread thread;
    }
}
