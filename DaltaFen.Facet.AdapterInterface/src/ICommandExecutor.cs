/*
 * Runs a command whose result is a follow-up Action, optionally sending exceptions to a callback.
 */
namespace DaltaFen.Facet.AdapterInterface
{
    using System;

    public interface ICommandExecutor
    {
        void Execute(Func<Action> action);
        void Execute(Func<Action> action, Action<Exception> onException);
    }
}
