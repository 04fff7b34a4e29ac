/*
 * Handles the controller being unavailable because the revise is overdue. If the last revise was
 * less than one day ago it does nothing. Otherwise, when the session manager still has a requested
 * session, it loads that session into the shared data and casts CancelPayment. With no such
 * session, it sends the CloseDayShift service function and casts SendSubfunction.
 */
using System;
using DaltaFen.Foundation.StateMachine;
using DaltaFen.ObveFen.Core.Controller.Automaton.Events;
using DaltaFen.ObveFen.Core.Storage;

namespace DaltaFen.ObveFen.Core.Controller.Automaton.States
{
    /// <summary>
    /// Состояние в случае недоступности устройства.
    /// </summary>
    public class NotAvailableState : IState
    {
        private readonly AsyncStateMachine stateMachine;
        private readonly ISessionManager sessionManager;
        private readonly ICardAcceptorController cardAcceptorController;
        private readonly ControllerSharedData sharedData;

        public NotAvailableState(AsyncStateMachine stateMachine, ISessionManager sessionManager, ICardAcceptorController cardAcceptorController, ControllerSharedData sharedData)
        {
            this.stateMachine = stateMachine;
            this.sessionManager = sessionManager;
            this.cardAcceptorController = cardAcceptorController;
            this.sharedData = sharedData;
        }

        #region Implementation of IState

        public void OnEnter()
        {
            // Less than one whole day since the last revise: nothing is sent and no event is cast
            // on entry.
            if ((System.DateTime.Now - sessionManager.GetLastReviseDate()).Days < 1)
                return;

            // Pending requested sessions are cancelled before the day shift is closed; each entry
            // handles at most one session.
            var session = sessionManager.GetNextRequestedSession();
            if (session.IsNotNull())
            {
                // The session id and transaction info are copied into the shared data because
                // CancelPaymentState reads both from there.
                sharedData.KillZombi = true;
                sharedData.CurrentSessionId = session.Id;
                sharedData.TransactionInfo = new TransactionInfo(session.Info);

                stateMachine.CastEvent(MoneyCollectorControllerEvents.CancelPayment);
            }
            else
            {
                // CurrentSrvFunction is set so that the following states in the machine see
                // CloseDayShift rather than an empty value.
                sharedData.CurrentSrvFunction = Protocol.Constants.SrvSubfunction.CloseDayShift;
                cardAcceptorController.SendSrvFunction(Protocol.Constants.SrvSubfunction.CloseDayShift);
                stateMachine.CastEvent(MoneyCollectorControllerEvents.SendSubfunction);
            }
        }

        public void OnExit()
        {
        }

        #endregion
    }
}
