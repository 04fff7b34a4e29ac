/*
 * Parses a comma separated list of short day names into seven on-or-off flags, and reports whether
 * a given date falls on an enabled day. FromString starts from a new instance with every day off
 * and turns on each name it recognises. ToString joins the enabled names with a comma and a space.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DaltaFen.Foundation.EventScheduler20
{
    public class DaysOfWeek
    {
        /// <summary>
        /// These names are the only tokens FromString accepts; Number links each one to
        /// System.DayOfWeek for IsEnabled.
        /// </summary>
        public static readonly WeekDay MondayName = new WeekDay("mon", DayOfWeek.Monday);
        public static readonly WeekDay TuesdayName = new WeekDay("tue", DayOfWeek.Tuesday);
        public static readonly WeekDay WednesdayName = new WeekDay("wed", DayOfWeek.Wednesday);
        public static readonly WeekDay ThursdayName = new WeekDay("thu", DayOfWeek.Thursday);
        public static readonly WeekDay FridayName = new WeekDay("fri", DayOfWeek.Friday);
        public static readonly WeekDay SaturdayName = new WeekDay("sat", DayOfWeek.Saturday);
        public static readonly WeekDay SundayName = new WeekDay("sun", DayOfWeek.Sunday);

        /// <param name="days">
        /// Comma separated week days. Possible values: "mon, tue, wed, thu, fri, sat, sun"
        /// </param>
        /// <returns>
        /// Instance of <see cref="DaysOfWeek"/>
        /// </returns>
        public static DaysOfWeek FromString(string days)
        {
            var result = new DaysOfWeek();
            // A null string throws on Split. Unknown names and empty pieces are skipped without
            // error.
            string[] daysArray = days.Split(',');
            foreach (string day in daysArray)
            {
                // Each piece is trimmed and lower-cased before matching, so " Mon" enables Monday;
                // the seven names are distinct, so at most one matches.
                WeekDay allowedDay = result.days.Select(x => x.Key).SingleOrDefault(x => x.Name == day.Trim().ToLower());
                if (allowedDay != null) result.days[allowedDay] = true;
            }
            return result;
        }

        /// <summary>
        /// WeekDay does not override equality, so keys match by reference; only the static
        /// instances are ever stored.
        /// </summary>
        private readonly IDictionary<WeekDay, bool> days = new Dictionary<WeekDay, bool>();
        

        /// <summary>
        /// All seven days start disabled, so IsEnabled always finds its key.
        /// </summary>
        public DaysOfWeek()
        {
            days[MondayName] = false;
            days[TuesdayName] = false;
            days[WednesdayName] = false;
            days[ThursdayName] = false;
            days[FridayName] = false;
            days[SaturdayName] = false;
            days[SundayName] = false;
        }

        public bool Monday { get { return days[MondayName]; } set { days[MondayName] = value; } }
        public bool Tuesday { get { return days[TuesdayName]; } set { days[TuesdayName] = value; } }
        public bool Wednesday { get { return days[WednesdayName]; } set { days[WednesdayName] = value; } }
        public bool Thursday { get { return days[ThursdayName]; } set { days[ThursdayName] = value; } }
        public bool Friday { get { return days[FridayName]; } set { days[FridayName] = value; } }
        public bool Saturday { get { return days[SaturdayName]; } set { days[SaturdayName] = value; } }
        public bool Sunday { get { return days[SundayName]; } set { days[SundayName] = value; } }

        public bool IsEnabled(DateTime date)
        {
            // Single finds exactly one entry because each DayOfWeek appears once; for example, a
            // Saturday date returns the Saturday flag.
            return days.Single(x => x.Key.Number == date.DayOfWeek).Value;
        }

        public override string ToString()
        {
            var enabledDays = from x in days
                              where x.Value
                              select x.Key.Name;

            return string.Join(", ", enabledDays.ToArray());
        }
    }

    /// <summary>
    /// An immutable pair of a short name and its System.DayOfWeek value.
    /// </summary>
    public class WeekDay
    {
        public WeekDay(string name, DayOfWeek number)
        {
            Name = name;
            Number = number;
        }

        public string Name { get; private set; }
        public DayOfWeek Number { get; private set; }
    }
}
