/*
 * Runs a command in the background and reports whether one is running.
 */
using System;

namespace DaltaFen.Foundation.Presentation.WinForms
{
    public interface ICommandExecutor
    {
        bool IsInProgress { get; }
        void Execute(Func<Action> action, Action<Exception> onException);
    }
}
