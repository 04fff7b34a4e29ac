/*
 * Automaton state for awaiting a transaction reply. Its entry and exit hooks do no work, so
 * leaving it depends only on events the state machine receives.
 */
using DaltaFen.Foundation.StateMachine;
using DaltaFen.ObveFen.Core.Controller.Automaton.Events;

namespace DaltaFen.ObveFen.Core.Controller.Automaton.States
{
	class WaitTransactionResponseState : IState
	{
		readonly AsyncStateMachine stateMachine;
		readonly ICardAcceptorController cardAcceptorController;

		public WaitTransactionResponseState(AsyncStateMachine stateMachine, ICardAcceptorController cardAcceptorController)
		{
			this.stateMachine = stateMachine;
			this.cardAcceptorController = cardAcceptorController;
		}

		public void OnEnter()
		{
		}

		public void OnExit()
		{
		}
	}
}
