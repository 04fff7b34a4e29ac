/*
 * Runs an action when an event of one type arrives after an event of the other type has already
 * been seen. The constructor registers two handlers with the publisher, and Dispose removes them.
 * Both handlers share two flags under one lock, so the check of one flag and the setting of the
 * other happen as one step.
 */
using System;

namespace DaltaFen.Foundation.Common.Infrastructure.EventAggregator
{
    public class EventSynchronizer<TEvent1, TEvent2> : IDisposable
    {
        private readonly object syncObj = new object();

        private readonly IEventPublisher eventPublisher;

        private readonly Action action;

        private volatile bool isEvent2Occured;

        private volatile bool isEvent1Occured;

        private readonly DelegatingEventHandler<TEvent1> handler1;

        private readonly DelegatingEventHandler<TEvent2> handler2;

        public EventSynchronizer(IEventPublisher eventPublisher, Action action)
        {
            this.eventPublisher = eventPublisher;
            this.action = action;

            handler1 = new DelegatingEventHandler<TEvent1>(Handle1);
            handler2 = new DelegatingEventHandler<TEvent2>(Handle2);

            this.eventPublisher.Register(handler1);
            this.eventPublisher.Register(handler2);
        }
        
        public void Handle1(TEvent1 e)
        {
            // The lock keeps the two handlers from both missing each other's flag if the events
            // arrive at the same time.
            lock (syncObj)
            {
                // The flags are never cleared. Once event 2 has been seen, every later event 1
                // runs the action. A repeated event 1 with no event 2 only sets the flag again.
                if (isEvent2Occured)
                {
                    ExecuteAction();
                    return;
                }

                isEvent1Occured = true;
            }
        }

        public void Handle2(TEvent2 e)
        {
            lock (syncObj)
            {
                if (isEvent1Occured)
                {
                    ExecuteAction();
                    return;
                }

                isEvent2Occured = true;
            }
        }

        private void ExecuteAction()
        {
            action();
        }

        public void Dispose()
        {
            eventPublisher.Unregister(handler1);
            eventPublisher.Unregister(handler2);
        }
    }
}
