/*
 * Tells the customer that the entered sum is out of range and lets them either retry or give up.
 * OnEnter picks the message from AuthorizeSum and MinSum, shows it, and starts a timer.
 * Acknowledging the message casts BeginDeposit to prompt for the sum again, while the timer casts
 * CancelDeposit when ShowMessageTimeout passes. OnExit hides the screen and disposes the timer.
 */
using System.Threading;
using DaltaFen.Foundation.StateMachine;
using DaltaFen.ObveFen.Core.Controller.Automaton.Events;
using DaltaFen.ObveFen.Core.Storage;

namespace DaltaFen.ObveFen.Core.Controller.Automaton.States
{
    /// <summary>
    /// Состояние в момент ввода некорректной суммы платежа.
    /// </summary>
    public class EnterPaymentErrorState : IState
    {
        private readonly AsyncStateMachine stateMachine;
        private readonly ICardAcceptorController cardAcceptorController;
        private readonly ControllerSharedData sharedData;
        private readonly IServiceContext serviceContext;
        private readonly MoneyCollectorControllerSettings settings;
        private Timer timer;

        public EnterPaymentErrorState(AsyncStateMachine stateMachine, ICardAcceptorController cardAcceptorController, ControllerSharedData sharedData, IServiceContext serviceContext, MoneyCollectorControllerSettings settings)
        {
            this.stateMachine = stateMachine;
            this.cardAcceptorController = cardAcceptorController;
            this.sharedData = sharedData;
            this.serviceContext = serviceContext;
            this.settings = settings;
        }

        public void OnEnter()
        {
            // One-shot timer: after ShowMessageTimeout (30000 ms by default) it casts
            // CancelDeposit through CastReturnToIdle.
            timer = new Timer(x => 
                              {
                                CastReturnToIdle();
                              }, 
                              null, 
                              settings.ShowMessageTimeout, 
                              Timeout.Infinite);

            // The message defaults to "sum above the maximum" and becomes "sum below the minimum"
            // only when AuthorizeSum is under MinSum. With MinSum 10, a sum of 5 gets the minimum
            // message and 600 gets the maximum one.
            string message = "Сума оплаты больше максимально разрешенной";
            if (sharedData.AuthorizeSum < sharedData.MinSum)
                message = "Сума оплаты меньше минимальной";

            // The callback casts BeginDeposit, returning to the sum prompt.
            serviceContext.ShowInfoMessage(() => stateMachine.CastEvent(MoneyCollectorControllerEvents.BeginDeposit), message);
        }

        public void OnExit()
        {
            // Hiding the screen and disposing the timer on exit keep a stale message and a late
            // CancelDeposit out of the next state.
            serviceContext.HideScreen();
            if (timer != null) timer.Dispose();
        }

        private void CastReturnToIdle()
        {
            stateMachine.CastEvent(MoneyCollectorControllerEvents.CancelDeposit);
        }
    }
}
