/*
 * Asks the customer for a payment sum, then moves the machine on to sending the payment request or
 * to the sum error. OnEnter either skips the prompt when the allowed range has a single value or
 * shows the sum screen and arms a timeout. The screen hands the entered sum to CheckPayment, which
 * stores it in the shared data and checks it against MinSum and MaxSum. The same timer object is
 * re-armed on each entry and disarmed in OnExit.
 */
using System.Reflection;
using System.Threading;
using LoggingFoundation;
using DaltaFen.Foundation.Common;
using DaltaFen.Foundation.StateMachine;
using DaltaFen.ObveFen.Core.Controller.Automaton.Events;
using DaltaFen.ObveFen.Core.Storage;

namespace DaltaFen.ObveFen.Core.Controller.Automaton.States
{
    /// <summary>
    /// Состояния в котором происходит запрос суммы при оплате.
    /// </summary>
    public class BeginDepositState : IState
    {
        private readonly AsyncStateMachine stateMachine;
        private readonly ISessionManager sessionManager;
        private readonly ControllerSharedData sharedData;
        private readonly IServiceContext serviceContext;
        private readonly MoneyCollectorControllerSettings settings;
        /// <summary>
        /// Made once in the constructor with an infinite due time, so it stays idle until OnEnter
        /// arms it; when it fires it casts CancelDeposit.
        /// </summary>
        private System.Threading.Timer waitTimer;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public BeginDepositState(AsyncStateMachine stateMachine, ISessionManager sessionManager, ControllerSharedData sharedData, IServiceContext serviceContext, MoneyCollectorControllerSettings settings)
        {
            this.stateMachine = stateMachine;
            this.sessionManager = sessionManager;
            this.sharedData = sharedData;
            this.serviceContext = serviceContext;
            this.settings = settings;

            waitTimer = new Timer(x => this.stateMachine.CastEvent(MoneyCollectorControllerEvents.CancelDeposit), 
                                  false, 
                                  Timeout.Infinite, 
                                  Timeout.Infinite);
        }

        public void OnEnter()
        {
            // When MinSum equals MaxSum, only one sum is allowed, so it is taken as the sum and
            // the prompt and timer are skipped.
            if (sharedData.MinSum == sharedData.MaxSum)
            {
                sharedData.AuthorizeSum = sharedData.MinSum;
                log.DebugFormat("Min and Max payment sums are equal. Skipping entering sum step. Sum = {0}", sharedData.AuthorizeSum);
                stateMachine.CastEvent(MoneyCollectorControllerEvents.SendPaymentRequest);
                return;
            }

            log.Debug("Send command ShowEnterPaymentSum to context");

            // Arms a single shot that fires after five times ShowMessageTimeout; with the default
            // 30000 ms that is 150000 ms. Later calls to Change re-arm the same timer.
            waitTimer.Change(settings.ShowMessageTimeout*5, Timeout.Infinite);
            // The first callback cancels the deposit from the screen, and the second receives the
            // entered sum.
            serviceContext.ShowEnterPaymentSum(() => stateMachine.CastEvent(MoneyCollectorControllerEvents.CancelDeposit), CheckPayment);
        }


        private void CheckPayment(Money authorizeSum)
        {
            // The sum is stored before the range check because the error state reads AuthorizeSum
            // to choose its message.
            sharedData.AuthorizeSum = authorizeSum;
            // Both bounds are inclusive: with MinSum 10 and MaxSum 500, 10 and 500 pass, while 9
            // or 501 cast PaymentError.
            if (authorizeSum < sharedData.MinSum || authorizeSum > sharedData.MaxSum)
            {
                stateMachine.CastEvent(MoneyCollectorControllerEvents.PaymentError);
                return;
            }

            stateMachine.CastEvent(MoneyCollectorControllerEvents.SendPaymentRequest);
        }

        public void OnExit()
        {
            // Disarms the timer so that CancelDeposit is not cast after the machine has left this
            // state.
            waitTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }
    }
}
