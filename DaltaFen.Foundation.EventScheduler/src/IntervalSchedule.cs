using System;
using DaltaFen.Foundation.Common.Infrastructure;

namespace DaltaFen.Foundation.EventScheduler20
{
    /// <summary>
    /// Represents a recurrent schedule with actions to execute each interval of time.
    /// The schedule is to execute at the interval after certain time while application is executing.
    /// If application is not executing anymore the schedule is removed from the list and no longer be executed.
    /// When constructing you can specifiy set of week days to execute on as well as time interval to execute in.
    /// <example>
    /// An example which sets action to execute every 10 seconds sinse 1:30PM on week days from 9:00 to 18:00
    /// <code>
    /// var scheduler = new Scheduler(new ActionPlanner());
    /// var schedule = new IntervalSchedule(() => Console.WriteLine("hello"), DateTime.Now.Date.AddHours(13).AddMinutes(30),
    ///                                      TimeSpan.FromSeconds(10), "mon, tue, wed, thu, fri", TimeSpan.Parse("9:00"), TimeSpan.Parse("18:00"));
    /// scheduler.AddSchedule(schedule);
    /// </code>
    /// </example>
    /// </summary>
    public class IntervalSchedule : ISchedule
    {        
        private readonly DateManager dateManager;

        #region ISchedule Members

        /// <summary>
        /// See <see cref="ISchedule.EventTime"/>
        /// </summary>
        public DateTime EventTime { get; private set; }
       
        /// <summary>
        /// See <see cref="ISchedule.Action"/>
        /// </summary>
        public Action Action { get; private set; }

        public bool IsInactive { get { return false; } }
        
        #endregion

        /// <param name="action">The code to be executed</param>
        /// <param name="startTime">When to trigger the <see paramref="action"/> for the very first time</param>
        /// <param name="interval">
        ///     Time delay between <paramref name="startTime"/> and following executions.
        ///     Note interval is calculated from time action is started
        /// </param>
        /// <param name="days">
        /// Comma separated week days. Possible values: "mon, tue, wed, thu, fri, sat, sun"
        /// </param>
        /// <param name="from">Time since which schedule is enabled during a day (hours, minutes, seconds)</param>
        /// <param name="to">Time till which schedule is enabled during a day (hours, minutes, seconds)</param>
        public IntervalSchedule(Action action, DateTime startTime, TimeSpan interval, string days,
            TimeSpan from, TimeSpan to)
        {
            if (action == null)
                throw new ArgumentNullException("action");
            if (days == null)
                throw new ArgumentNullException("days");
            if (from > to)
                throw new ArgumentException(
                    "Upper bound of enabled time interval should not be lower then bottom bound, Bottom = [" + from + "]; upper = [" + to + "]",
                    "to");

                
            Action = action;
            EventTime = startTime;

            var daysParser = DaysOfWeek.FromString(days);
            Func<DateTime, bool> constraint = x =>
                      daysParser.IsEnabled(x) &&
                        x.TimeOfDay >= from &&
                        x.TimeOfDay <= to &&
                        x >= SystemTime.Now();
            dateManager = new DateManager(x => x.Add(interval), constraint);

            if (!constraint(EventTime))
                UpdateEventTime();
        }

        /// <summary>
        /// See <see cref="ISchedule.UpdateEventTime"/>
        /// </summary>
        public void UpdateEventTime()
        {
            EventTime = dateManager.Next(EventTime);
        }
   
    }
}
