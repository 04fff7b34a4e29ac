/*
 * Runs an Action on a thread-pool thread through the delegate's BeginInvoke, so the caller never
 * waits. The outcome is handled in the completion callback. Overloads without an error handler log
 * the exception instead.
 */
using System;
using System.Reflection;
using LoggingFoundation;

namespace DaltaFen.Foundation.Common.Infrastructure
{
	public static class AsyncRunner
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public static void Run(Action action)
		{
			Run(action, (Exception e) =>
			{
				log.Error(@"Во время выполнения асинхронной операции произошка ошибка", e);
			});
		}

		public static void Run(Action action, Action<Exception> onException)
		{
			// The action is passed as AsyncState so the completion callback can call EndInvoke on
			// it. EndInvoke rethrows whatever the action threw, which is how failures reach
			// onException.
			action.BeginInvoke(delegate(IAsyncResult ar)
			{
				try
				{
					((Action)ar.AsyncState).EndInvoke(ar);
				}
				catch (Exception exc)
				{
					onException(exc);
				}
			}, action);
		}

		public static void Run(Action action, Action callback)
		{
			Run(action, callback, (Exception e) =>
			{
				log.Error(@"Во время выполнения асинхронной операции произошка ошибка", e);
			});
		}

		public static void Run(Action action, Action callback, Action<Exception> onException)
		{
			action.BeginInvoke(delegate(IAsyncResult ar)
			{
				try
				{
					((Action)ar.AsyncState).EndInvoke(ar);
					// This runs inside the same try block, so an exception from callback is also
					// passed to onException. The callback runs only if the action did not throw.
					if (callback != null)
						callback();
				}
				catch (Exception exc)
				{
					onException(exc);
				}
			}, action);
		}
	}
}
