/*
 * Contract for an action log: Log accepts an ILoggableAction, ActionLogged reports each recorded
 * ILoggedAction, and GetLast or GetAll read entries back.
 */
namespace DaltaFen.Facet.AdapterInterface.ActionLogging
{
    using System;
    using System.Collections.Generic;

    public interface IActionLogger : IDisposable
    {
        event Action<ILoggedAction> ActionLogged;
        void Log(ILoggableAction action);

        IEnumerable<ILoggedAction> GetLast(int maxVisibleItemsCount);
        IEnumerable<ILoggedAction> GetAll();
    }
}
