using System;

namespace DaltaFen.Foundation.Common.Infrastructure
{
	public static class SystemTime
	{
		public static Func<DateTime> Now = delegate { return DateTime.Now; };

		/// <summary>
		/// Устанавливает текущее заданное время.
		/// </summary>
		/// <param name="time">Новое текущее время.</param>
		public static void SetTime(DateTime time)
		{
			Now = () => time;
		}

		/// <summary>
		/// Сбрасывает установленное фиксированное время к системному.
		/// </summary>
		public static void Reset()
		{
			Now = () => DateTime.Now;
		}
	}
}
