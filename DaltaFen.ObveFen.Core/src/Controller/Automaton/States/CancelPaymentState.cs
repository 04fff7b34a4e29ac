/*
 * Starts cancelling the purchase held in the shared data. It marks the current session as
 * Cancelling, asks the card acceptor to cancel the purchase described by TransactionInfo, and
 * moves to WaitResponse to await the reply.
 */
using DaltaFen.Foundation.StateMachine;
using DaltaFen.ObveFen.Core.Controller.Automaton.Events;
using DaltaFen.ObveFen.Core.Storage;

namespace DaltaFen.ObveFen.Core.Controller.Automaton.States
{
    /// <summary>
    /// Состояние в слуае отмена платежа.
    /// </summary>
    public class CancelPaymentState : IState
    {
        private readonly AsyncStateMachine stateMachine;
        private readonly ICardAcceptorController cardAcceptorController;
        private readonly ISessionManager sessionManager;
        private readonly ControllerSharedData sharedData;

        public CancelPaymentState(AsyncStateMachine stateMachine, ICardAcceptorController cardAcceptorController, ISessionManager sessionManager, ControllerSharedData sharedData)
        {
            this.stateMachine = stateMachine;
            this.cardAcceptorController = cardAcceptorController;
            this.sessionManager = sessionManager;
            this.sharedData = sharedData;
        }

        #region IState Members

        public void OnEnter()
        {
            // The session is marked before the cancel is sent, so the stored state already reads
            // Cancelling if the send throws.
            sessionManager.UpdateSessionState(sharedData.CurrentSessionId, SessionState.Cancelling);
            cardAcceptorController.CancelPurchase(sharedData.TransactionInfo);
            // This is cast only after CancelPurchase returns; an exception from it leaves OnEnter
            // without any event.
            stateMachine.CastEvent(MoneyCollectorControllerEvents.WaitResponse);           
        }

        public void OnExit()
        {
        }

        #endregion
    }
}
