/*
 * One-shot countdown that calls an action after ProceedTimeout milliseconds. The timeout comes
 * either from the ScreenTimeout app setting (60000 when the key is absent) or from the
 * constructor. The timer starts disarmed; OnEnter starts or restarts the countdown and OnExit
 * cancels it.
 */
using System;
using System.Configuration;
using System.Threading;

namespace DaltaFen.Foundation.Common.Infrastructure
{
	public class ScreenTimeoutHelper
	{
		public static readonly string ScreenTimeoutKeyName = "ScreenTimeout";
		public static readonly string DefaultTimeout = "60000";
		public readonly int ProceedTimeout;

		private Action onTimer;
		private Timer timer;

		/// <summary>
		/// Создает таймер, конфигурируемый через параметр ScreenTimeout
		/// </summary>
		/// <param name="onTimer">Действие, которое вызывается, когда таймер заканчивает свой отсчет</param>
		public ScreenTimeoutHelper(Action onTimer)
		{
			try
			{
				// A value that is present but not an integer ends in an ApplicationException
				// naming the key.
				ProceedTimeout = int.Parse(ConfigurationManager.AppSettings[ScreenTimeoutKeyName] ?? DefaultTimeout);
			}
			catch (Exception exc)
			{
				throw new ApplicationException("Could not read screen timeout from config Key = " + ScreenTimeoutKeyName, exc);
			}
			Init(onTimer);
		}

		public ScreenTimeoutHelper(Action onTimer, int timeout)
		{
			ProceedTimeout = timeout;
			Init(onTimer);
		}

		private void Init(Action onTimer)
		{
			this.onTimer = onTimer;
			timer = new Timer(OnTimer, null, Timeout.Infinite, Timeout.Infinite);
		}

		public void OnEnter()
		{
			// A zero or negative timeout leaves the timer disarmed, so the action never fires.
			// With no period, each OnEnter leads to at most one call.
			timer.Change(ProceedTimeout <= 0 ? Timeout.Infinite : ProceedTimeout, Timeout.Infinite);
		}

		public void OnExit()
		{
			timer.Change(Timeout.Infinite, Timeout.Infinite);
		}

		/// <summary>
		/// Runs on a thread-pool thread, not on the thread that called OnEnter.
		/// </summary>
		private void OnTimer(object state)
		{
			onTimer();
		}
	}
}
