/*
 * Contract for running an action after a delay in milliseconds, and for stopping it.
 */
using System;

namespace DaltaFen.Foundation.EventScheduler20
{
    public interface IActionPlanner
    {
        void PlanAction(Action action, int interval);
        void Stop();
    }
}
