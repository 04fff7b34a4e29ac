/*
 * Retry pause after a failed adjustment. Entering the state starts a one-shot timer that casts
 * BeginAdjustment on the state machine once settings.WaitResendAdjustmentTimeout has passed.
 * Leaving the state disposes the timer, which cancels a retry that has not yet fired.
 */
using DaltaFen.Foundation.StateMachine;
using DaltaFen.ObveFen.Core.Controller.Automaton.Events;
using System.Threading;

namespace DaltaFen.ObveFen.Core.Controller.Automaton.States
{
	public class AdjustmentErrorState : IState
	{
		readonly AsyncStateMachine stateMachine;
		readonly ICardAcceptorController cardAcceptorController;
		readonly ControllerSharedData sharedData;
		readonly MoneyCollectorControllerSettings settings;

		public AdjustmentErrorState(AsyncStateMachine stateMachine, ICardAcceptorController cardAcceptorController,
			ControllerSharedData sharedData, MoneyCollectorControllerSettings settings)
		{
			this.stateMachine = stateMachine;
			this.cardAcceptorController = cardAcceptorController;
			this.sharedData = sharedData;
			this.settings = settings;
		}

		Timer timer;

		public void OnEnter()
		{
			// A new timer is made on each entry; the Infinite period makes it fire only once.
			timer = new Timer(x => CastBeginAdjustment(), null, settings.WaitResendAdjustmentTimeout, Timeout.Infinite);
		}

		public void OnExit()
		{
			if (timer != null)
			{
				timer.Dispose();
			}
		}

		void CastBeginAdjustment()
		{
			stateMachine.CastEvent(MoneyCollectorControllerEvents.BeginAdjustment);
		}
	}
}
