/*
 * Converts counts of seconds, minutes or hours into milliseconds, for both int and double. It also
 * turns a millisecond count into a TimeSpan. Calls chain, so 2.Minutes() is 2 * 1000 * 60 =
 * 120000, and 2.Minutes().ToTimeSpan() is two minutes.
 */
using System;

namespace DaltaFen.Foundation.Common.Infrastructure
{
	public static class IntExtensions
	{
		public static int Seconds(this int number)
		{
			return number * 1000;
		}

		public static int Minutes(this int number)
		{
			return number.Seconds() * 60;
		}

		public static int Hours(this int number)
		{
			// For int, results beyond int.MaxValue milliseconds (about 596 hours) do not fit in
			// the return type.
			return number.Minutes() * 60;
		}

		public static TimeSpan ToTimeSpan(this int number)
		{
			return TimeSpan.FromMilliseconds(number);
		}

		// double

		public static double Seconds(this double number)
		{
			return number * 1000;
		}

		public static double Minutes(this double number)
		{
			return number.Seconds() * 60;
		}

		public static double Hours(this double number)
		{
			return number.Minutes() * 60;
		}

		public static TimeSpan ToTimeSpan(this double number)
		{
			return TimeSpan.FromMilliseconds(number);
		}
	}
}
