using System;

namespace DaltaFen.Foundation.EventScheduler20
{
    /// <summary>
    /// Represents one time schedule. Schedules action to be performed at certain time:
    /// as soon as executing application reaches that time the action triggers.
    /// If it's not executing the schedule occurs next time in the application is started before the time is made.
    /// If application is not executing any more the schedule is removed from the list and no longer be executed.
    /// <example>
    /// An example which sets action to execute 2 seconds after current time:
    /// <code>
    /// var scheduler = new Scheduler(new ActionPlanner());
    /// scheduler.AddSchedule(new OneTimeSchedule(() => { SomeAction(); }, DateTime.Now.AddSeconds(2)));
    /// </code>
    /// </example>
    /// </summary>
    public class OneTimeSchedule : ISchedule
    {
        #region ISchedule Members

        /// <summary>
        /// See <see cref="ISchedule.EventTime"/>
        /// </summary>
        public DateTime EventTime { get; private set; }

        /// <summary>
        /// See <see cref="ISchedule.IsInactive"/>
        /// </summary>
        public bool IsInactive { get; private set; }

        /// <summary>
        /// See <see cref="ISchedule.Action"/>
        /// </summary>
        public Action Action { get; private set; }

        #endregion

        public OneTimeSchedule(Action action, DateTime eventTime)
        {
            EventTime = eventTime;
            Action = () =>
                         {
                             action();
                             IsInactive = true;
                         };
        }
        
        /// <summary>
        /// See <see cref="ISchedule.UpdateEventTime"/>
        /// </summary>
        public void UpdateEventTime()
        {
            // event can occur only once -> do nothing with it
        }
    }
}
