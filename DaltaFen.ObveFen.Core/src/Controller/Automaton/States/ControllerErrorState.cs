/*
 * Waits after a controller error and then retries initialization. Each entry creates a one-shot
 * timer that casts Initialize after WaitReinitializeTimeout, and leaving the state disposes that
 * timer.
 */
using System.Threading;
using DaltaFen.Foundation.StateMachine;
using DaltaFen.ObveFen.Core.Controller.Automaton.Events;

namespace DaltaFen.ObveFen.Core.Controller.Automaton.States
{
    public class ControllerErrorState : IState
    {
        private readonly AsyncStateMachine stateMachine;
        private readonly MoneyCollectorControllerSettings settings;
        private Timer timer;

        public ControllerErrorState(AsyncStateMachine stateMachine, MoneyCollectorControllerSettings settings)
        {
            this.stateMachine = stateMachine;
            this.settings = settings;
        }

        #region IState Members

        public void OnEnter()
        {
            // A new timer is created on every entry; it fires once after WaitReinitializeTimeout
            // because its period is infinite.
            timer = new Timer(x => 
                              {
                                  CastInitialize();
                              },
                              null, 
                              settings.ConnectionSettings.WaitReinitializeTimeout, 
                              Timeout.Infinite);
        }

        private void CastInitialize()
        {
            stateMachine.CastEvent(MoneyCollectorControllerEvents.Initialize);
        }

        public void OnExit()
        {
            // Disposing the timer here means that, if the machine leaves before the timeout, no
            // late Initialize is cast. The null check covers leaving before any entry.
            if (timer != null)
                timer.Dispose();
        }

        #endregion
    }
}
