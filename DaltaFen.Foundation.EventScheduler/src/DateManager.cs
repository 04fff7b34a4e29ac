using System;


namespace DaltaFen.Foundation.EventScheduler20
{
    public class DateManager
    {
        /// <summary>
        /// Each call to Next method invokes <paramref name="increment"/> function to get next date and then checks if it fit
        /// the <paramref name="constraint"/> to be executed at. If constraint returns <c>false</c> the cycle repeats.
        /// It executes until the date is found or <see cref="MaxIterationsCount"/> times is reached. After that an exception is thrown.
        /// </summary>
        /// <param name="increment">Function which returns next date</param>
        /// <param name="constraint">Constraint to check date against</param>
        public DateManager(
            Func<DateTime, DateTime> increment,
            Func<DateTime, bool> constraint)
        {
            this.increment = increment;
            this.constraint = constraint;
        }

        public DateTime Next(DateTime date)
        {
            var iteration = 0;
            do
            {
                if (++iteration > MaxIterationsCount)
                    throw new NextDateCalculationException(
                        "Could not calculate next date from [" + date + "] in [" + MaxIterationsCount + "] iterations.");
                    
                date = increment(date);
            } while (!constraint(date));

            return date;
        }
        
        private readonly Func<DateTime, DateTime> increment;
        private readonly Func<DateTime, bool> constraint;
        public static readonly int MaxIterationsCount = 100000;
    }
}
