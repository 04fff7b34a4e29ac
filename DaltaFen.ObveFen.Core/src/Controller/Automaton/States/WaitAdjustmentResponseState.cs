/*
 * A state with no enter or exit action. It keeps the machine, card acceptor and shared data passed
 * to it, but entering or leaving it casts no event and sends nothing.
 */
using DaltaFen.Foundation.StateMachine;

namespace DaltaFen.ObveFen.Core.Controller.Automaton.States
{
    public class WaitAdjustmentResponseState : IState
    {
        private readonly AsyncStateMachine stateMachine;
        private readonly ICardAcceptorController cardAcceptorController;
        private readonly ControllerSharedData sharedData;

        public WaitAdjustmentResponseState(AsyncStateMachine stateMachine, ICardAcceptorController cardAcceptorController, ControllerSharedData sharedData)
        {
            this.stateMachine = stateMachine;
            this.cardAcceptorController = cardAcceptorController;
            this.sharedData = sharedData;
        }

        #region IState Members

        public void OnEnter()
        {
        }

        public void OnExit()
        {
        }

        #endregion
    }
}
