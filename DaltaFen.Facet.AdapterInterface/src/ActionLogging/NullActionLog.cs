/*
 * IActionLogger whose Dispose and Log do nothing, so every action passed to Log is discarded.
 */
namespace DaltaFen.Facet.AdapterInterface.ActionLogging
{
    using System;
    using System.Collections.Generic;

    public class NullActionLog : IActionLogger
    {
        public void Dispose()
        {
        }

        public void Log(ILoggableAction action)
        {
        }

        public IEnumerable<ILoggedAction> GetLast(int maxVisibleItemsCount)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<ILoggedAction> GetAll()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Starts with an empty handler, so the event's backing delegate is non-null even when
        /// nobody has subscribed.
        /// </summary>
        public event Action<ILoggedAction> ActionLogged = _ => {};
    }
}
