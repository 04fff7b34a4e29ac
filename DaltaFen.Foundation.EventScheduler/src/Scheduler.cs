using System;
using System.Collections.Generic;
using System.Linq;
using DaltaFen.Foundation.Common.Infrastructure;

namespace DaltaFen.Foundation.EventScheduler20
{
    /// <summary>
    /// Represents scheduler which allows to perform actions at different times:
    /// once, daily or periodically.
    /// </summary>
    public class Scheduler : IDisposable
    {
        private readonly IActionPlanner actionPlanner;
        private readonly List<ISchedule> schedules = new List<ISchedule>();
        private readonly object syncObj = new object();

        /// <summary>
        /// Constructs a new instance
        /// </summary>
        /// <param name="actionPlanner">Planner used to execute actions at proper time</param>
        public Scheduler(IActionPlanner actionPlanner)
        {
            this.actionPlanner = actionPlanner;
        }

        public IEnumerable<ISchedule> GetSchedules()
        {
            lock(syncObj)
            {
                return schedules.ToList().AsReadOnly();
            }
        }
        
        /// <summary>
        /// Adds a new schedule. Does nothing if the schedule is already added.
        /// </summary>
        /// <param name="schedule">Schedule to add</param>
        public void AddSchedule(ISchedule schedule)
        {
            lock (syncObj)
            {
                if (schedules.Contains(schedule)) return;

                StopActionPlanner();

                schedules.Add(schedule);

                CalculateNextEventTime();
            }
        }

        /// <summary>
        /// Removes schedule from list. Does nothing if schedule is not in the list.
        /// </summary>
        /// <param name="schedule">Schedule to remove</param>
        public void RemoveSchedule(ISchedule schedule)
        {
            lock (syncObj)
            {
                if (!schedules.Contains(schedule)) return;

                StopActionPlanner();

                schedules.Remove(schedule);

                CalculateNextEventTime();
            }
        }

        /// <summary>
        /// Removes all schedules from the list
        /// </summary>
        public void Clear()
        {
            lock (syncObj)
            {
                StopActionPlanner();
                schedules.Clear();
            }
        }

        public void Dispose()
        {
            StopActionPlanner();
        }

        /// <summary>
        /// Searches for next event time from the list and plans it's execution
        /// </summary>
        private void CalculateNextEventTime()
        {
            lock (syncObj)
            {
                if (schedules.Count == 0) return;

                var nextSchedule = schedules.OrderBy(x => x.EventTime).First();

                var now = SystemTime.Now();
                if (nextSchedule.IsInactive)
                {
                    RemoveSchedule(nextSchedule);
                    return;
                }
                
                if (nextSchedule.EventTime <= now)
                {
                    ExecuteSchedule(nextSchedule);
                    return;
                }

                var interval = nextSchedule.EventTime - now;
                // A timer waits at most int.MaxValue ms (about 24.8 days); a later time is planned again then.
                if (interval.TotalMilliseconds > int.MaxValue)
                    actionPlanner.PlanAction(CalculateNextEventTime, int.MaxValue);
                else
                    actionPlanner.PlanAction(() => ExecuteSchedule(nextSchedule), (int)interval.TotalMilliseconds);
            }
        }

        /// <summary>
        /// Execute single schedule
        /// </summary>
        /// <param name="schedule">Schedule to execute</param>
        private void ExecuteSchedule(ISchedule schedule)
        {
            lock (syncObj)
            {
                schedule.Action();

                if (schedule.IsInactive)
                    schedules.Remove(schedule);
                else
                    schedule.UpdateEventTime();

                CalculateNextEventTime();
            }
        }

        private void StopActionPlanner()
        {
            actionPlanner.Stop();
        }
    }
}
