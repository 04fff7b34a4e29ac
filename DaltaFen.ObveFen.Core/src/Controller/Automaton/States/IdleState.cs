/*
 * Idle state of the controller: on entry it tells the service context it is deactivated and clears
 * the per-payment flags in the shared data.
 */
using DaltaFen.Foundation.StateMachine;

namespace DaltaFen.ObveFen.Core.Controller.Automaton.States
{
    /// <summary>
    /// Состояния ожидания команд от сервисов.
    /// </summary>
    public class IdleState : IState
    {
        private readonly AsyncStateMachine stateMachine;
        private readonly ControllerSharedData sharedData;
        private readonly IServiceContext serviceContext;

        public IdleState(AsyncStateMachine stateMachine, ControllerSharedData sharedData, IServiceContext serviceContext)
        {
            this.stateMachine = stateMachine;
            this.sharedData = sharedData;
            this.serviceContext = serviceContext;
        }
        #region IState Members

        public void OnEnter()
        {
            // Clears the flags of the previous payment so that the next one starts with
            // IsSendMessageTimeout, WasCanceled and InAdjusting all false.
            sharedData.IsSendMessageTimeout = false;
            serviceContext.Deactivated();
            sharedData.WasCanceled = false;
            sharedData.InAdjusting = false;
        }

        public void OnExit()
        {
        }

        #endregion
    }
}
