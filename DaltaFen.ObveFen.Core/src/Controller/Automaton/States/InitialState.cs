/*
 * Opens the connection to the card acceptor and decides whether the controller may work. OnEnter
 * connects, subscribes to the terminal number reply and requests the number. When the reply
 * arrives, the handler casts Initialized if the last revise was less than one day ago; otherwise
 * it runs the onDisable callback and casts ControllerDisable. A ServerIOException while connecting
 * or requesting casts InitializeError, and OnExit removes the subscription.
 */
using System;
using DaltaFen.Foundation.Common;
using DaltaFen.Foundation.StateMachine;
using DaltaFen.ObveFen.Core.Controller.Automaton.Events;
using DaltaFen.ObveFen.Core.Storage;

namespace DaltaFen.ObveFen.Core.Controller.Automaton.States
{
    public class InitialState : IState
    {
        private readonly AsyncStateMachine stateMachine;
        private readonly ICardAcceptorController cardAcceptorController;
        private readonly ISessionManager sessionManager;
        private readonly Action onDisable;

        public InitialState(AsyncStateMachine stateMachine, ICardAcceptorController cardAcceptorController, ISessionManager sessionManager, Action onDisable)
        {
            this.stateMachine = stateMachine;
            this.cardAcceptorController = cardAcceptorController;
            this.sessionManager = sessionManager;
            this.onDisable = onDisable;
        }

        #region IState Members

        public void OnEnter()
        {
            try
            {
                // The handler is attached after the connection is opened but before the number is
                // requested, so a reply to GetTernminalNumber is not missed.
                cardAcceptorController.InitializeConnection();
                cardAcceptorController.OnTerminalNumberReceived += cardAcceptorController_OnTerminalNumberReceived;
                cardAcceptorController.GetTernminalNumber();
            }
            catch (ServerIOException)
            {
                // Only ServerIOException is turned into InitializeError; any other exception
                // propagates out of OnEnter.
                stateMachine.CastEvent(MoneyCollectorControllerEvents.InitializeError);
            }
        }

        /// <summary>
        /// Runs on the terminal number reply; the number itself is not used here, only the revise
        /// date decides the outcome.
        /// </summary>
        private void cardAcceptorController_OnTerminalNumberReceived(int terminalNumber)
        {
            if (!IsControllerAvailable())
            {
                onDisable();
                stateMachine.CastEvent(MoneyCollectorControllerEvents.ControllerDisable);
                return;
            }

            stateMachine.CastEvent(MoneyCollectorControllerEvents.Initialized);
        }

        public void OnExit()
        {
            // Removing the handler on exit keeps repeated entries from attaching it twice and
            // stops late replies from casting events.
            cardAcceptorController.OnTerminalNumberReceived -= cardAcceptorController_OnTerminalNumberReceived;
        }

        private bool IsControllerAvailable()
        {
            // TimeSpan.Days counts whole days, so 23 hours since the last revise gives 0 and
            // returns true, while 25 hours gives 1 and returns false.
            if ((System.DateTime.Now - sessionManager.GetLastReviseDate()).Days < 1)
                return true;

            return false;
        }
        #endregion
    }
}
