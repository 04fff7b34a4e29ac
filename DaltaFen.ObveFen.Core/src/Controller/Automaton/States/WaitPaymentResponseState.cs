/*
 * Holds two automaton states. WaitPaymentResponseState does no work on entry or exit, and its one
 * helper flags a send timeout in the shared data before casting CancelTransaction.
 * WaitSubfunctionResponse, while active, resends the current SRV subfunction to the card acceptor
 * once a minute.
 */
using System.Threading;
using DaltaFen.Foundation.Common.Infrastructure;
using DaltaFen.Foundation.StateMachine;
using DaltaFen.ObveFen.Core.Controller.Automaton.Events;
using LoggingFoundation;

namespace DaltaFen.ObveFen.Core.Controller.Automaton.States
{
	public class WaitPaymentResponseState : IState
	{
		readonly AsyncStateMachine stateMachine;
		readonly ICardAcceptorController cardAcceptorController;
		readonly ControllerSharedData sharedData;
		readonly MoneyCollectorControllerSettings settings;

		public WaitPaymentResponseState(AsyncStateMachine stateMachine, ICardAcceptorController cardAcceptorController,
			ControllerSharedData sharedData, MoneyCollectorControllerSettings settings)
		{
			this.stateMachine = stateMachine;
			this.cardAcceptorController = cardAcceptorController;
			this.sharedData = sharedData;
			this.settings = settings;
		}

		public void OnEnter()
		{
		}

		void CastSendMessageTimeout()
		{
			// The flag is set before the event is cast, so CancelTransaction handlers can see why
			// the cancel happened.
			sharedData.IsSendMessageTimeout = true;
			stateMachine.CastEvent(MoneyCollectorControllerEvents.CancelTransaction);
		}

		public void OnExit()
		{
		}
	}

	public class WaitSubfunctionResponse : IState
	{
		readonly AsyncStateMachine stateMachine;
		readonly ICardAcceptorController cardAcceptorController;
		readonly ControllerSharedData sharedData;
		Timer waitTimeoutTimer;

		public WaitSubfunctionResponse(AsyncStateMachine stateMachine, ICardAcceptorController cardAcceptorController,
			ControllerSharedData sharedData)
		{
			this.stateMachine = stateMachine;
			this.cardAcceptorController = cardAcceptorController;
			this.sharedData = sharedData;

			waitTimeoutTimer = new Timer(TimerTask, null, Timeout.Infinite, Timeout.Infinite);
		}

		/// <summary>
		/// Falls back to PinPadTest when no subfunction is set, and stores it, so later ticks send
		/// the same one.
		/// </summary>
		void TimerTask(object state)
		{
			if (sharedData.CurrentSrvFunction == Core.Protocol.Constants.SrvSubfunction.Empty)
			{
				sharedData.CurrentSrvFunction = Core.Protocol.Constants.SrvSubfunction.PinPadTest;
			}
			cardAcceptorController.SendSrvFunction(sharedData.CurrentSrvFunction);
		}

		public void OnEnter()
		{
			// The first resend comes a full minute after entry, not at once.
			waitTimeoutTimer.Change(1.Minutes(), 1.Minutes());
		}

		public void OnExit()
		{
			// The timer is only disarmed, not disposed, so entering the state again rearms the
			// same timer.
			waitTimeoutTimer.Change(Timeout.Infinite, Timeout.Infinite);
		}
	}
}
