/*
 * An event whose handlers each run on the dispatcher of the thread that subscribed them: Fire
 * calls a handler directly on that thread and through Dispatcher.Invoke from any other.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace DaltaFen.Facet.DefaultWidgetSet.Shared
{
    public class DispatchEvent
    {
        private readonly List<KeyValuePair<Delegate, Dispatcher>> handlers = new List<KeyValuePair<Delegate, Dispatcher>>();

        public void Add(Delegate handler)
        {
            handlers.Add(new KeyValuePair<Delegate, Dispatcher>(handler, Dispatcher.CurrentDispatcher));
        }

        public void Remove(Delegate handler)
        {
            int index = handlers.FindLastIndex(h => h.Key == handler);
            if (index >= 0)
            {
                handlers.RemoveAt(index);
            }
        }

        public void Fire(object sender, EventArgs e)
        {
            foreach (var handler in handlers.ToArray())
            {
                if (handler.Value.CheckAccess())
                {
                    handler.Key.DynamicInvoke(sender, e);
                }
                else
                {
                    handler.Value.Invoke(handler.Key, sender, e);
                }
            }
        }
    }
}
