/*
 * Connects a payment service to its screen layer: the service calls the explicit IServiceContext
 * methods, and each one logs and passes the raising of the matching public event to
 * AsyncRunner.Run. The screen answers through Proceed or Cancel, which run the stored callback and
 * then empty both callback slots. All Show calls except HideScreen are dropped silently unless
 * IsActivated is true. Each slot holds at most one pending callback, and storing a second one
 * throws InvalidOperationException. Every method that touches the slots or the flag locks syncObj,
 * so service calls and screen answers are handled one at a time.
 */
using System;
using System.Reflection;
using LoggingFoundation;
using DaltaFen.Foundation.Common;
using DaltaFen.Foundation.Common.Infrastructure;
using DaltaFen.ObveFen.Interface;

namespace DaltaFen.ObveFen.Core
{
	public class BrisaroPresenter : IBrisaroPresenter, IServiceContext
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Each event starts with an empty handler, so it can be raised without a null check even
		/// when nothing has subscribed.
		/// </summary>
		public event Action OnActivated = () => { };
		public event Action OnDeactivated = () => { };
		public event Action HideScreen = () => { };
		public event Action ShowInsertCard = () => { };
		public event Action ShowEnterPaymentSum = () => { };
		public event Action ShowOperationInProgress = () => { };

		public event Action ShowCardOperationError = () => { };
		public event Action ShowCardOperationSuccess = () => { };

		public event Action ShowEnterRrnCode = () => { };
		public event Action ShowCheckPrinted = () => { };
		public event Action ShowPrinteError = () => { };
		public event Action<string> ShowTerminalInfoMessage = s => { };
		public event Action<string> ShowInfoMessage = s => { };
		public event Action<string> ShowAdjustingTerminalInfoMessage = s => { };

		/// <summary>
		/// Pending callbacks for the dialog on screen: Cancel runs the first and Proceed runs the
		/// second, each at most once, because both paths clear both slots.
		/// </summary>
		private Action cancelCallback;
		private Action<Money> proceedCallback;
		private readonly object syncObj = new object();

		public BrisaroPresenter()
		{
			IsAvailable = false;
		}

		/// <summary>
		/// Unlike IServiceContext.Activated, this sets the flag without raising OnActivated and
		/// without taking the lock.
		/// </summary>
		public void Activate()
		{
			log.DebugFormat("Входное воздействие: {0}", MethodInfo.GetCurrentMethod());
			IsActivated = true;
		}

		/// <summary>
		/// The callback runs synchronously inside the lock. ClearCallbacks comes after it, so any
		/// callback that the callback itself registers during this call is wiped at once.
		/// </summary>
		public void Proceed(Money paymentSum)
		{
			lock (syncObj)
			{
				if (proceedCallback != null)
				{
					proceedCallback(paymentSum);
				}
				ClearCallbacks();
			}
		}

		/// <summary>
		/// Clears the proceed slot as well, so after a cancel a late Proceed does nothing.
		/// </summary>
		public void Cancel()
		{
			lock (syncObj)
			{
				if (cancelCallback != null)
				{
					cancelCallback();
				}
				ClearCallbacks();
			}
		}

		private void ClearCallbacks()
		{
			proceedCallback = null;
			cancelCallback = null;
		}

		public bool IsActivated { get; private set; }
		public bool IsAvailable { get; private set; }

		/// <summary>
		/// The lock is held while AsyncRunner.Run is called and the flag is set, so no Show call
		/// can run between the two steps.
		/// </summary>
		void IServiceContext.Activated()
		{
			lock (syncObj)
			{
				log.DebugFormat("Входное воздействие: {0}", MethodInfo.GetCurrentMethod());
				AsyncRunner.Run(() => OnActivated());
				IsActivated = true;
			}
		}

		void IServiceContext.Deactivated()
		{
			lock (syncObj)
			{
				log.DebugFormat("Входное воздействие: {0}, IsActivated: {1}",
					MethodInfo.GetCurrentMethod(), IsActivated);
				AsyncRunner.Run(() => OnDeactivated());
				IsActivated = false;
				// Dropping the pending callbacks means a Proceed or Cancel that arrives after
				// deactivation calls nothing.
				ClearCallbacks();
			}
		}

		void IServiceContext.HideScreen()
		{
			lock (syncObj)
			{
				log.DebugFormat("Входное воздействие: {0}", MethodInfo.GetCurrentMethod());
				AsyncRunner.Run(() => HideScreen());
				ClearCallbacks();
			}
		}

		void IServiceContext.ShowInsertCard()
		{
			lock (syncObj)
			{
				// When the presenter is not activated the request is discarded without a log
				// entry; the same guard is used by every Show method below.
				if (IsActivated)
				{
					log.DebugFormat("Входное воздействие: {0}", MethodInfo.GetCurrentMethod());
					AsyncRunner.Run(() => ShowInsertCard());
				}
			}
		}

		void IServiceContext.ShowEnterPaymentSum(Action cancelCb, Action<Money> proceedCb)
		{
			lock (syncObj)
			{
				if (IsActivated)
				{
					log.DebugFormat("Входное воздействие: {0}", MethodInfo.GetCurrentMethod());
					// The cancel slot is filled before the proceed slot is checked. If only the
					// proceed slot is already occupied, the new cancel callback stays stored while
					// the proceed check throws.
					SetCancelCallback(cancelCb);
					SetProceedCallback(proceedCb);
					AsyncRunner.Run(() => ShowEnterPaymentSum());
				}
			}
		}

		void IServiceContext.ShowOperationInProgress()
		{
			lock (syncObj)
			{
				if (IsActivated)
				{
					log.DebugFormat("Входное воздействие: {0}", MethodInfo.GetCurrentMethod());
					AsyncRunner.Run(() => ShowOperationInProgress());
				}
			}
		}

		void IServiceContext.ShowCardOperationError(Action callback)
		{
			lock (syncObj)
			{
				if (IsActivated)
				{
					log.DebugFormat("Входное воздействие: {0}", MethodInfo.GetCurrentMethod());
					// Only the cancel slot is filled, so the screen has to answer with Cancel.
					// Proceed would clear this callback without running it.
					SetCancelCallback(callback);
					AsyncRunner.Run(() => ShowCardOperationError());
				}
			}
		}

		void IServiceContext.ShowCardOperationSuccess(Action callback)
		{
			lock (syncObj)
			{
				if (IsActivated)
				{
					log.DebugFormat("Входное воздействие: {0}", MethodInfo.GetCurrentMethod());
					SetCancelCallback(callback);
					AsyncRunner.Run(() => ShowCardOperationSuccess());
				}
			}
		}

		void IServiceContext.ShowInfoMessage(Action callback, string message)
		{
			lock (syncObj)
			{
				if (IsActivated)
				{
					log.DebugFormat("Входное воздействие {0}, message: {1}", MethodInfo.GetCurrentMethod().Name, message);
					SetCancelCallback(callback);
					AsyncRunner.Run(() => ShowInfoMessage(message));
				}
			}
		}

		void IServiceContext.ShowAdjustingTerminalInfoMessage(string message)
		{
			lock (syncObj)
			{
				if (IsActivated)
				{
					log.DebugFormat("Входное воздействие {0}, message: {1}", MethodInfo.GetCurrentMethod().Name, message);
					AsyncRunner.Run(() => ShowAdjustingTerminalInfoMessage(message));
				}
			}
		}

		void IServiceContext.ShowTerminalInfoMessage(string message)
		{
			lock (syncObj)
			{
				if (IsActivated)
				{
					log.DebugFormat("Входное воздействие {0}, message: {1}", MethodInfo.GetCurrentMethod().Name, message);
					AsyncRunner.Run(() => ShowTerminalInfoMessage(message));
				}
			}
		}

		void IServiceContext.ShowCheckPrinted()
		{
			lock (syncObj)
			{
				if (IsActivated)
				{
					log.DebugFormat("Входное воздействие: {0}", MethodInfo.GetCurrentMethod());
					AsyncRunner.Run(() => ShowCheckPrinted());
				}
			}
		}

		void IServiceContext.ShowPrinterError()
		{
			lock (syncObj)
			{
				if (IsActivated)
				{
					log.DebugFormat("Входное воздействие: {0}", MethodInfo.GetCurrentMethod());
					AsyncRunner.Run(() => ShowPrinteError());
				}
			}
		}

		/// <summary>
		/// Re-entering syncObj is allowed because Monitor locks are reentrant for the same thread.
		/// Passing null stores nothing and leaves the slot free for the next caller.
		/// </summary>
		private void SetCancelCallback(Action cb)
		{
			lock (syncObj)
			{
				if (cancelCallback != null)
				{
					throw new InvalidOperationException("Previous callback have not executed");
				}
				cancelCallback = cb;
			}
		}

		private void SetProceedCallback(Action<Money> cb)
		{
			lock (syncObj)
			{
				if (proceedCallback != null)
				{
					throw new InvalidOperationException("Previous callback have not executed");
				}
				proceedCallback = cb;
			}
		}
	}
}
