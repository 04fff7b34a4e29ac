using System;

namespace DaltaFen.Foundation.EventScheduler20
{
    public interface ISchedule
    {
        /// <summary>
        /// Time when the event should occur
        /// </summary>
        DateTime EventTime { get; }

        /// <summary>
        /// Represents flag if the schedule is stopped,
        /// because it won't never run any more.
        /// For example it is OneTime schedule which already was triggered.
        /// </summary>
        bool IsInactive { get; }

        /// <summary>
        /// Action to be performed when event occurs
        /// </summary>
        Action Action { get; }

        /// <summary>
        /// Update <see cref="EventTime"/> to be next occurence time
        /// </summary>
        void UpdateEventTime();
    }
}
