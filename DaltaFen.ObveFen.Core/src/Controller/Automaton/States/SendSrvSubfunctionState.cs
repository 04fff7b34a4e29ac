/*
 * Sends a service subfunction to the card acceptor and moves to WaitResponse. The subfunction
 * comes from CurrentSrvFunction in the shared data, and PinPadTest is used when that is Empty.
 */
using DaltaFen.Foundation.Common.Infrastructure;
using DaltaFen.Foundation.StateMachine;
using DaltaFen.ObveFen.Core.Controller.Automaton.Events;
using DaltaFen.ObveFen.Core.Protocol.Constants;

namespace DaltaFen.ObveFen.Core.Controller.Automaton.States
{
    public class SendSrvSubfunctionState : IState
    {
        private readonly AsyncStateMachine stateMachine;
        private readonly ICardAcceptorController cardAcceptorController;
        private readonly ControllerSharedData sharedData;
        /// <summary>
        /// Instance lock: concurrent entries into this state run the check, send and cast one at a
        /// time.
        /// </summary>
        private readonly object syncObj = new object();

        public SendSrvSubfunctionState(AsyncStateMachine stateMachine, ICardAcceptorController cardAcceptorController, ControllerSharedData sharedData)
        {
            this.stateMachine = stateMachine;
            this.cardAcceptorController = cardAcceptorController;
            this.sharedData = sharedData;
        }

        #region Implementation of IState

        public void OnEnter()
        {
            lock (syncObj)
            {
                // An Empty subfunction becomes PinPadTest, so the value stored for later states is
                // never Empty after entry.
                if (sharedData.CurrentSrvFunction == SrvSubfunction.Empty)
                    sharedData.CurrentSrvFunction = SrvSubfunction.PinPadTest;

                // The lambda reads CurrentSrvFunction when AsyncRunner runs it, not when it is
                // created, so it sends the value stored at that time.
                AsyncRunner.Run(() => cardAcceptorController.SendSrvFunction(sharedData.CurrentSrvFunction));

                // Cast right after handing the send to AsyncRunner.Run; this method does not wait
                // for any result of that call.
                stateMachine.CastEvent(MoneyCollectorControllerEvents.WaitResponse);
            }
        }

        public void OnExit()
        {
        }

        #endregion
    }
}
