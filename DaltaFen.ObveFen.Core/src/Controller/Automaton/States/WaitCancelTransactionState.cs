/*
 * Cancels the current purchase while waiting for it. When the payment request has already timed
 * out it casts Finish; otherwise it sends a cancel for TransactionInfo and casts no event.
 */
using DaltaFen.Foundation.StateMachine;

namespace DaltaFen.ObveFen.Core.Controller.Automaton.States
{
    internal class WaitCancelTransactionState : IState
    {
        private AsyncStateMachine stateMachine;
        private ICardAcceptorController cardAcceptorController;
        private readonly ControllerSharedData sharedData;

        public WaitCancelTransactionState(AsyncStateMachine stateMachine, ICardAcceptorController cardAcceptorController, ControllerSharedData sharedData)
        {
            this.stateMachine = stateMachine;
            this.cardAcceptorController = cardAcceptorController;
            this.sharedData = sharedData;
        }

        #region IState Members

        public void OnEnter()
        {
            // IsSendMessageTimeout is cleared by SendPaymentRequestState and IdleState; when it is
            // set here, no cancel is sent.
            if (sharedData.IsSendMessageTimeout)
            {
                stateMachine.CastEvent(Events.MoneyCollectorControllerEvents.Finish);
                return;
            }

            // No event is cast after the cancel, so leaving this state depends on events cast
            // elsewhere.
            cardAcceptorController.CancelPurchase(sharedData.TransactionInfo);
        }

        public void OnExit()
        {
        }

        #endregion
    }
}
