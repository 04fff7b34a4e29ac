/*
 * Runs one pending action once after a delay, using a single reusable System.Threading.Timer.
 * PlanAction replaces the pending action and restarts the countdown. Stop disposes the timer.
 * OnTimer takes the action and clears it under the same lock before running it.
 */
using System;
using System.Threading;

namespace DaltaFen.Foundation.EventScheduler20
{
    public class ActionPlanner : IActionPlanner
    {
        private Timer timer;
        private Action action;
        private readonly object syncObj = new object();
        
        public void PlanAction(Action action, int interval)
        {
            lock (syncObj)
            {
                this.action = action;

                if (timer == null)
                {
                    // A Timeout.Infinite period makes the timer fire only once; later plans reuse
                    // it through Change.
                    timer = new Timer(OnTimer, null, interval, Timeout.Infinite);
                }
                else
                {
                    timer.Change(interval, Timeout.Infinite);
                }
            }
        }

        public void Stop()
        {
            lock (syncObj)
            {
                if (timer != null)
                    timer.Dispose();
                
                timer = null;
            }
        }

        private void OnTimer(object state)
        {
            Action current;
            lock (syncObj)
            {
                current = action;
                // Clearing the action means a callback with no new plan behind it runs nothing.
                action = null;
            }

            // The action runs outside the lock, so a caller that plans or stops from another
            // thread meanwhile does not wait for it.
            if (current != null)
                current();
        }
    }
}
