using System;
using System.Linq;
using DaltaFen.Foundation.Common.Infrastructure;

namespace DaltaFen.Foundation.EventScheduler20
{
    /// <summary>
    /// Represents daily schedule. Schedules actions similar to OneTime method, but with some recurrence.
    /// The schedule is to execute at certain time in certain days of week daily during time spent in the application.
    /// If application is not executing any more the schedule is removed from the list and no longer be executed.
    /// <example>
    /// An example which sets action to execute at 17:30 on working days:
    /// <code>
    /// var scheduler = new Scheduler(new ActionPlanner());
    /// var schedule = new DailySchedule(() => SomeAction(), DateTime.Today.AddHours(17).AddMinutes(30),
    ///                                 "mon, tue, wed, thu, fri");
    /// scheduler.AddSchedule(schedule);
    /// </code>
    /// </example>
    /// </summary>
    public class DailySchedule : ISchedule
    {
        private readonly DateManager dateManager;
                
        /// <summary>
        /// Time of next event execution
        /// </summary>
        public DateTime EventTime { get; private set; }

        /// <summary>
        /// Action to perform at event time
        /// </summary>
        public Action Action { get; private set; }

        public bool IsInactive
        {
            get { return false; }
        }

        public DailySchedule(Action action, DateTime eventTime, string days)
        {
            Action = action;

            var now = SystemTime.Now();
            EventTime = new DateTime(now.Year, now.Month, now.Day, eventTime.Hour, eventTime.Minute, eventTime.Second);

            var daysParser = DaysOfWeek.FromString(days);

            dateManager = new DateManager(
                x => x.AddDays(1),
                daysParser.IsEnabled);

            // A time already past today waits for the next enabled day instead of firing at once.
            if (!daysParser.IsEnabled(EventTime) || EventTime < now)
                UpdateEventTime();
        }

        public void UpdateEventTime()
        {
            EventTime = dateManager.Next(EventTime);
        }
    }
}
