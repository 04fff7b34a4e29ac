/*
 * Sends the payment request for the sum chosen in BeginDepositState. It hides the screen, clears
 * the message timeout flag, and sends one of three messages according to the settings. It then
 * marks the session as Requested and casts WaitResponse. A failure is logged and rethrown, so no
 * event is cast for it.
 */
using System.Reflection;
using LoggingFoundation;
using DaltaFen.Foundation.StateMachine;
using DaltaFen.ObveFen.Core.Controller.Automaton.Events;
using DaltaFen.ObveFen.Core.Storage;

namespace DaltaFen.ObveFen.Core.Controller.Automaton.States
{
    public class SendPaymentRequestState : IState
    {
        private readonly AsyncStateMachine stateMachine;
        private readonly ICardAcceptorController cardAcceptorController;
        private readonly ControllerSharedData sharedData;
        private readonly ISessionManager sessionManager;
        private readonly MoneyCollectorControllerSettings settings;
        private readonly IServiceContext serviceContext;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public SendPaymentRequestState(AsyncStateMachine stateMachine, ICardAcceptorController cardAcceptorController, ControllerSharedData sharedData, ISessionManager sessionManager, MoneyCollectorControllerSettings settings, IServiceContext serviceContext)
        {
            this.stateMachine = stateMachine;
            this.cardAcceptorController = cardAcceptorController;
            this.sharedData = sharedData;
            this.sessionManager = sessionManager;
            this.settings = settings;
            this.serviceContext = serviceContext;
        }

        #region IState Members

        public void OnEnter()
        {
            try
            {
                // Hides the sum entry screen before the request goes to the card acceptor.
                serviceContext.HideScreen();
                // Reset for each request; WaitCancelTransactionState reads this flag to decide
                // between finishing and sending a cancel.
                sharedData.IsSendMessageTimeout = false;
                // UseAuthorize takes precedence over PurchaseByAuthorize. With the default
                // settings, where both are false, a plain purchase message is sent.
                if (settings.UseAuthorize)
                {
                    cardAcceptorController.SendAuthorizeMessage(sharedData.AuthorizeSum);
                }
                else if (settings.PurchaseByAuthorize)
                {
                    cardAcceptorController.SendPerchaseAuthorizeMessage(sharedData.AuthorizeSum);
                }
                else
                {
                    cardAcceptorController.SendPurchaseMessage(sharedData.AuthorizeSum);
                }
                // The session becomes Requested only after a send returns; NotAvailableState later
                // looks for sessions left in this state.
                sessionManager.UpdateSessionState(sharedData.CurrentSessionId, SessionState.Requested);
                stateMachine.CastEvent(MoneyCollectorControllerEvents.WaitResponse);
            }
            catch (System.Exception e)
            {
                // The exception is rethrown after logging, so handling it is left to the caller of
                // OnEnter.
                log.Error("Во время отправки команды на оплату произошла ошибка.", e);
                throw;
            }
        }

        public void OnExit()
        {
        }

        #endregion
    }
}
