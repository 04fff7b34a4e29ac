/*
 * Sleep calls go through a replaceable routine, Thread.Sleep by default, which SetSleep swaps out
 * until Reset restores it. The routine is static, so one replacement affects all threads, and
 * Sleep(int) treats its argument as milliseconds.
 */
using System;
using System.Threading;

namespace DaltaFen.Foundation.Common.Infrastructure
{
	public static class ThreadingSystem
	{
		private static Action<TimeSpan> sleepRoutine = Thread.Sleep;
		public static void Sleep(int milliseconds)
		{
			sleepRoutine(milliseconds.ToTimeSpan());
		}

		public static void Sleep(TimeSpan time)
		{
			sleepRoutine(time);
		}

		public static void Reset()
		{
			sleepRoutine = Thread.Sleep;
		}

		public static void SetSleep(Action<TimeSpan> stubSleepRoutine)
		{
			sleepRoutine = stubSleepRoutine;
		}
	}
}
