/*
 * Defines a payment screen presenter: callers drive it with Activate, Proceed given a payment sum,
 * and Cancel, and it raises events that tell the view which screen to show.
 */
using System;
using DaltaFen.Foundation.Common;
using DaltaFen.Foundation.Common.Infrastructure.Dbus;


namespace DaltaFen.ObveFen.Interface
{
	[DaltaFenInterface(typeof(IBrisaroPresenter))]
	public interface IBrisaroPresenter
	{
		#region Events
		event Action OnActivated;

		event Action OnDeactivated;

		event Action HideScreen;

		event Action ShowInsertCard;

		event Action ShowEnterPaymentSum;

		event Action ShowOperationInProgress;

		event Action ShowCardOperationError;
		event Action ShowCardOperationSuccess;
		event Action ShowEnterRrnCode;
		event Action ShowCheckPrinted;
		event Action ShowPrinteError;
		/// <summary>
		/// Only these three events pass text, the message to display.
		/// </summary>
		event Action<string> ShowInfoMessage;
		event Action<string> ShowAdjustingTerminalInfoMessage;
		event Action<string> ShowTerminalInfoMessage;
		#endregion

		#region Methods
		void Activate();

		void Proceed(Money paymentSum);

		void Cancel();
		#endregion
	}
}
