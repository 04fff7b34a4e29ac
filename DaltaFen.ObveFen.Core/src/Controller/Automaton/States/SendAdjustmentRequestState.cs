/*
 * Sends a payment adjustment for AdjustmentAmount on the current transaction. The session is
 * marked Calculating and the message is sent. On success the machine moves to WaitResponse, and
 * any exception is logged and turned into ErrorAdjustment.
 */
using System;
using System.Reflection;
using LoggingFoundation;
using DaltaFen.Foundation.StateMachine;
using DaltaFen.ObveFen.Core.Controller.Automaton.Events;
using DaltaFen.ObveFen.Core.Storage;

namespace DaltaFen.ObveFen.Core.Controller.Automaton.States
{
    public class SendAdjustmentRequestState : IState
    {
        private readonly AsyncStateMachine stateMachine;
        private readonly ICardAcceptorController cardAcceptorController;
        private readonly ISessionManager sessionManager;
        private readonly ControllerSharedData sharedData;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public SendAdjustmentRequestState(AsyncStateMachine stateMachine, ICardAcceptorController cardAcceptorController, ISessionManager sessionManager, ControllerSharedData sharedData)
        {
            this.stateMachine = stateMachine;
            this.cardAcceptorController = cardAcceptorController;
            this.sessionManager = sessionManager;
            this.sharedData = sharedData;
        }

        #region IState Members

        public void OnEnter()
        {
            try
            {
                // The session state is written first, so it reads Calculating even when the send
                // then fails.
                sessionManager.UpdateSessionState(sharedData.CurrentSessionId, SessionState.Calculating);
                cardAcceptorController.SendAdjastmentMessage(sharedData.TransactionInfo, sharedData.AdjustmentAmount);
                // Cast only after the message has been sent, so a failed send never leads to
                // waiting for a reply.
                stateMachine.CastEvent(MoneyCollectorControllerEvents.WaitResponse);
            }
            catch (Exception e)
            {
                // Every exception, including one from the session update, is handled as an
                // adjustment error rather than propagated.
                log.Error("Ошибка отправки команды на коррекцию платежа.", e);
                stateMachine.CastEvent(MoneyCollectorControllerEvents.ErrorAdjustment);
            }
        }

        public void OnExit()
        {
        }

        #endregion
    }
}
