/*
 * Runs card payments for a money collector by turning public calls (deposit, authorize, cancel,
 * adjust, return, service functions) into events cast on an asynchronous state machine, whose
 * states talk to the card acceptor. The card acceptor's callbacks come back here, where they
 * update session states, cast further events and raise this class's own events. This class and
 * every state object share one ControllerSharedData instance, which carries the sum limits,
 * current session id, last TransactionInfo, cancel flags and current service subfunction between
 * calls and callbacks. Start must follow construction: it subscribes to the card acceptor, starts
 * the machine, arms a one-minute pinpad test and schedules the daily revise. The controller counts
 * as available only while the printer works, the pinpad answers and the last revise is less than a
 * day old.
 */
namespace DaltaFen.ObveFen.Core.Controller
    {
    using System;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using System.Xml.Serialization;
    using Foundation.Common;
    using Foundation.Common.Infrastructure;
    using Foundation.EventScheduler20;
    using Foundation.ServiceInterface;
    using Foundation.StateMachine;
    using LoggingFoundation;
    using DaltaFen.ObveFen.Core.Controller.Automaton;
    using DaltaFen.ObveFen.Core.Controller.Automaton.Events;
    using DaltaFen.ObveFen.Core.Controller.Automaton.States;
    using DaltaFen.ObveFen.Core.Protocol.Constants;
    using DaltaFen.ObveFen.Core.Storage;

    /// <summary>
    /// Implements IMoneyCollectorController on top of the state machine; the public methods only
    /// validate input, fill shared data and cast events, and the state transitions do the device
    /// work.
    /// </summary>
    public class MoneyCollectorController : IMoneyCollectorController, IDisposable
        {
        #region Fields

        /// <summary>
        /// One logger for the class, named after the declaring type found by reflection.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        ///     Триггерная машина состояний контроллера приемника кредитных средств
        /// </summary>
        private readonly AsyncStateMachine stateMachine = new AsyncStateMachine("MoneyCollectorControllerAutomaton");

        /// <summary>
        /// Source of all card callbacks and the device operations run by the states; its events are
        /// subscribed in Start, not in the constructor.
        /// </summary>
        private readonly ICardAcceptorController cardAcceptorController;
        private readonly MoneyCollectorControllerSettings settings;
        /// <summary>
        /// Stores payment sessions, their states, transaction info and the last revise date that
        /// availability depends on.
        /// </summary>
        private readonly ISessionManager sessionManager;
        /// <summary>
        /// UI side: shows and hides terminal screens and messages and is notified when a deposit or
        /// adjustment activates.
        /// </summary>
        private readonly IServiceContext serviceContext;
        private readonly IPrinterController printerController;
        private readonly IFileSystem fileSystem;

        /// <summary>
        /// Created before CreateStateMachine because most states receive this same instance and
        /// read and write it alongside the callbacks here.
        /// </summary>
        private ControllerSharedData sharedData;
        /// <summary>
        /// Session chosen by AdjustDeposit; the BeginAdjustment edge reads its Id and
        /// OnFinishAdjustment writes the result back to it, so it must be set before that event is
        /// cast.
        /// </summary>
        private Session adjastmentSession;
        /// <summary>
        /// Tells the hideScreenTimer callback to cast Finish after hiding the screen; set after a
        /// purchase or authorize result, cleared by DisableHideScreenTimer and after every timer
        /// tick.
        /// </summary>
        private bool castFinish;
        /// <summary>
        /// One-shot timer, created disarmed, that hides the terminal screen ShowMessageTimeout ms
        /// after a message or card result.
        /// </summary>
        private Timer hideScreenTimer;
        /// <summary>
        /// One-shot timer armed by CancelDeposit while a payment response is awaited; it casts
        /// CancelTransaction, and OnFinishAuthorize disarms it.
        /// </summary>
        private Timer cancelTarnsactionTimer;
        /// <summary>
        /// Repeating timer started in Start; each tick sends a service subfunction, normally the
        /// pinpad test.
        /// </summary>
        private Timer sendSrvFunctionTimer;
        /// <summary>
        /// Checked in OnFinishAuthorize: when true, a successful authorization is cancelled on the
        /// card acceptor instead of being recorded.
        /// </summary>
        private bool onCancelTransaction;
        /// <summary>
        /// Last availability published through AvailabilityChanged; IsAvailable returns it and
        /// SendReviseCommand runs only while it is true.
        /// </summary>
        private bool isAvailable;
        /// <summary>
        /// Created in Start by CreateReviseScheduler; holds the daily revise and any one-time
        /// revise retries added after a failed close of day.
        /// </summary>
        private Scheduler scheduler;
        /// <summary>
        /// Updated from the result of every service subfunction response; one of the three
        /// availability conditions.
        /// </summary>
        private bool isPinpadAvailable;

        #endregion

        #region Constructors

        /// <summary>
        /// Stores dependencies, forwards printer notifications, builds the state machine and
        /// creates all three timers disarmed (both due time and period Timeout.Infinite), so
        /// nothing fires before Start arms them.
        /// </summary>
        public MoneyCollectorController(ICardAcceptorController cardAcceptorController, MoneyCollectorControllerSettings settings, ISessionManager sessionManager, IServiceContext serviceContext, IPrinterController printerController, IFileSystem fileSystem)
            {
            log.Debug("Создание MoneyCollectorController.");

            this.cardAcceptorController = cardAcceptorController;
            this.settings = settings;
            this.sessionManager = sessionManager;
            this.serviceContext = serviceContext;
            this.printerController = printerController;
            this.fileSystem = fileSystem;

            // Printer receipt results are passed straight to the UI without going through the
            // state machine.
            this.printerController.ShowCheckPrinted += () => serviceContext.ShowCheckPrinted();
            this.printerController.ShowPrinterError += () => serviceContext.ShowPrinterError();

            // Printer availability changes feed the availability check and the enable/disable
            // events.
            this.printerController.PrinterAvailabilityChanged += this.PrinterControllerPrinterAvailabilityChanged;

            // Must come before CreateStateMachine, which hands this instance to the states.
            sharedData = new ControllerSharedData();

            // Both flags start false, so the controller reports unavailable until the Initialized
            // edge computes availability.
            isAvailable = false;
            isPinpadAvailable = false;
            CreateStateMachine();

            castFinish = false;
            // The callback runs on a thread-pool thread; it hides the screen, casts Finish only
            // when castFinish was set, and then clears the flag so the next tick only hides.
            hideScreenTimer = new Timer(
                x =>
                    {
                    log.Debug("Hide screen by timer");
                    serviceContext.HideScreen();
                    if (castFinish)
                        {
                        this.stateMachine.CastEvent(MoneyCollectorControllerEvents.Finish);
                        }

                    castFinish = false;
                    },
                null,
                Timeout.Infinite,
                Timeout.Infinite);

            // Moves a payment stuck in WaitPaymentResponseState to WaitCancelTransactionState; the
            // CancelTransaction event is wired only from that state.
            this.cancelTarnsactionTimer = new Timer(x => this.stateMachine.CastEvent(MoneyCollectorControllerEvents.CancelTransaction), null, Timeout.Infinite, Timeout.Infinite);
            // Each tick re-tests the pinpad, which refreshes isPinpadAvailable through the
            // OnSrvSubfunction callback.
            this.sendSrvFunctionTimer = new Timer(x =>
            {
                // a close of day in flight keeps its marker, or its reply would not store the revise
                if (this.sharedData.CurrentSrvFunction != SrvSubfunction.CloseDayShift)
                    this.sharedData.CurrentSrvFunction = SrvSubfunction.PinPadTest;
                // SendSubfunction has edges only from the idle and not-available states, so a tick
                // during a payment or another operation is not wired to any transition.
                this.stateMachine.CastEvent(MoneyCollectorControllerEvents.SendSubfunction);
            }, null, Timeout.Infinite, Timeout.Infinite);
            }

        #endregion

        #region Events

        /// <summary>
        ///     Событие об изменении готовности контроллера
        /// </summary>
        public event Action<bool> AvailabilityChanged = s => { };

        /// <summary>
        ///     Событие об успешной блокировке средств
        /// </summary>
        public event Action<PaymentDeposit> OnPaymentTransactionSuccess = s => { };

        /// <summary>
        ///     Событие об ошибке блокировке средств
        /// </summary>
        public event Action<ErrorDescription> OnPaymentTransactionError = s => { };

        /// <summary>
        ///     Событие об успешном возврате средств
        /// </summary>
        public event Action OnMoneyReturned = () => { };

        /// <summary>
        ///     Событие об отмене блокировки средств
        /// </summary>
        public event Action OnPaymentCanceled = () => { };

        /// <summary>
        ///     Событие об успешном ответе от серверной функции
        /// </summary>
        public event Action<SrvSubfunctionInfo> OnSrvSubfunctionResponse = s => { };

        /// <summary>
        ///     Событие об ошибке отмены блокировки
        /// </summary>
        public event Action<ErrorDescription> OnCancelPaymentError = s => { };

        /// <summary>
        ///     Событие об ошибке возврата средств
        /// </summary>
        public event Action<ErrorDescription> OnReturnMoneyError = s => { };

        /// <summary>
        ///     Событие распечатки чека о сверке итогов
        /// </summary>
        public event Action OnReviseChecksPrinted = () => { };

        /// <summary>
        ///     Событие ошибки распечатки чека о сверке итогов
        /// </summary>
        public event Action OnReviseChecksPrinterError = () => { };

        /// <summary>
        ///     Событие об ошибке корректировки суммы
        /// </summary>
        public event Action<ErrorDescription> OnAdjustmentError = s => { };

        /// <summary>
        ///     Событие об успешной корректировке суммы
        /// </summary>
        public event Action OnAdjustmentSuccess = () => { };

        /// <summary>
        ///     Событие об инициализации компонента
        /// </summary>
        public event Action OnInitialized = () => { };

        /// <summary>
        ///     Событие об открытии сессии
        /// </summary>
        public event Action<int> OnOpenSession = s => { };

        #endregion

        #region Private methods

        /// <summary>
        /// Stores the printer flag, publishes the recomputed availability at once and then casts
        /// ControllerEnable or ControllerDisable so the machine follows it.
        /// </summary>
        private void PrinterControllerPrinterAvailabilityChanged(bool availability)
            {
            this.sharedData.PrinterAvailable = availability;

            this.SetAvailability(IsControllerAvailable());

            this.CheckAvailability();
            }

        /// <summary>
        ///     Старт работы контроллера.
        ///     Запускает интерфейс взаимодействия с подсистемой приема карточек и переводит контроллер в рабочее состояине
        /// </summary>
        public void Start()
            {
            // Subscribes to every card acceptor callback before starting the machine, so responses
            // to the initial state's requests are handled here.
            log.Debug("Старт MoneyCollectorController");
            cardAcceptorController.OnAuthorize += this.RaiseOnAuthorizeSuccess;
            // Each card acceptor event maps to one handler below; OnAuthorize goes to
            // RaiseOnAuthorizeSuccess, which handles failures too.
            cardAcceptorController.OnAdjustment += this.cardAcceptorController_OnAdjustment;
            cardAcceptorController.OnCancelPurchase += this.cardAcceptorController_OnCancelPurchase;
            cardAcceptorController.OnPurchase += this.cardAcceptorController_OnPurchase;
            cardAcceptorController.OnReturnMoney += this.cardAcceptorController_OnReturnMoney;
            cardAcceptorController.OnInfoReceive += this.cardAcceptorController_OnInfoReceive;
            cardAcceptorController.OnSrvSubfunction += this.cardAcceptorController_OnSrvSubfunction;
            cardAcceptorController.OnError += this.cardAcceptorController_OnError;

            // Clears the subfunction marker so the first timer tick sends a pinpad test rather
            // than a leftover close of day.
            sharedData.CurrentSrvFunction = SrvSubfunction.Empty;
            this.stateMachine.Start();

            // First pinpad test one minute after start, then one every minute.
            this.sendSrvFunctionTimer.Change(1.Minutes(), 1.Minutes());

            // Sets up the daily revise at the configured time.
            CreateReviseScheduler();
            }

        /// <summary>
        /// Re-evaluates availability and casts the matching enable or disable event, ignoring the
        /// state passed in.
        /// </summary>
        private void pollingAdapter_AvailabilityChanged(bool state)
            {
            CheckAvailability();
            }

        /// <summary>
        /// Which transition follows depends on the current state: ControllerEnable has edges from
        /// notAvailable and waitSrvSubfunctionResponse to idle, ControllerDisable from initial,
        /// idle, beginDeposit and printReceipt to notAvailable.
        /// </summary>
        private void CheckAvailability()
            {
            if (IsControllerAvailable())
                {
                this.stateMachine.CastEvent(MoneyCollectorControllerEvents.ControllerEnable);
                }
            else
                {
                this.stateMachine.CastEvent(MoneyCollectorControllerEvents.ControllerDisable);
                }
            }

        /// <summary>
        /// Available only when all three hold: printer available, pinpad available and fewer than
        /// one whole day since the last revise.
        /// </summary>
        private bool IsControllerAvailable()
            {
            // TimeSpan.Days counts whole days, so a revise 23 hours ago gives 0 and passes, while
            // one 25 hours ago gives 1 and makes the controller unavailable.
            int days = (DateTime.Now - sessionManager.GetLastReviseDate()).Days;
            log.Debug("Проверка доступности контроллера. Доступность принтера: {0}, Доступность пинпада: {1} Количество дней с последней сверки: {2}".F(sharedData.PrinterAvailable, isPinpadAvailable, days));
            if (this.sharedData.PrinterAvailable && days < 1 && isPinpadAvailable)
                {
                return true;
                }

            return false;
            }

        /// <summary>
        /// Builds a scheduler with one daily schedule that calls SendReviseCommand at the
        /// configured revise time on every day of the week.
        /// </summary>
        private void CreateReviseScheduler()
            {
            scheduler = new Scheduler(new ActionPlanner());

            // All seven days enabled so the revise runs daily, weekends included.
            var everyDay = new DaysOfWeek
            {
                    Monday = true,
                    Tuesday = true,
                    Wednesday = true,
                    Thursday = true,
                    Friday = true,
                    Saturday = true,
                    Sunday = true
            };

            // The DaysOfWeek set is passed in its string form together with the time of day from
            // the settings.
            scheduler.AddSchedule(new DailySchedule(SendReviseCommand, GetSheduleTime(settings), everyDay.ToString()));
            }

        /// <summary>
        /// The schedule time is taken unchanged from MoneyCollectorControllerSettings.ReviseTime.
        /// </summary>
        private DateTime GetSheduleTime(MoneyCollectorControllerSettings moneyCollectorControllerSettings)
            {
            return moneyCollectorControllerSettings.ReviseTime;
            }

        /// <summary>
        /// Starts the revise (zombie cleanup followed by close of day) only while isAvailable is
        /// true; the initial state receives this same method as a callback.
        /// </summary>
        private void SendReviseCommand()
            {
            if (isAvailable)
                {
                this.KillZombyTransactions();
                }
            }

        /// <summary>
        /// Returns the cached flag; it does not recheck printer, pinpad or revise date.
        /// </summary>
        public bool IsAvailable()
            {
            return isAvailable;
            }

        /// <summary>
        /// PrintReviseCheck has an edge only from idle; the print state ends back in idle raising
        /// OnReviseChecksPrinted or OnReviseChecksPrinterError.
        /// </summary>
        public void PrintReviseChecks()
            {
            log.Debug("Входное воздействие: {0}".F(MethodInfo.GetCurrentMethod()));
            this.stateMachine.CastEvent(MoneyCollectorControllerEvents.PrintReviseCheck);
            }

        /// <summary>
        /// Wraps each state in a StateDescription, then adds edges as (target, event, optional
        /// action); the action runs on the transition, which is where most public events are
        /// raised.
        /// </summary>
        private void CreateStateMachine()
            {
            // The initial state gets the card acceptor, session manager and SendReviseCommand, so
            // it can trigger a revise during initialization.
            var initialState = new StateDescription(new InitialState(stateMachine, cardAcceptorController, sessionManager, SendReviseCommand));
            var idle = new StateDescription(new IdleState(stateMachine, sharedData, serviceContext));
            var error = new StateDescription(new ControllerErrorState(stateMachine, settings));
            var beginDeposit = new StateDescription(new BeginDepositState(stateMachine, sessionManager, sharedData, serviceContext, settings));
            var sendPaymentRequest = new StateDescription(new SendPaymentRequestState(stateMachine, cardAcceptorController, sharedData, sessionManager, settings, serviceContext));
            var waitPaymentResponse = new StateDescription(new WaitPaymentResponseState(stateMachine, cardAcceptorController, sharedData, settings));
            var sendAdjustmentRequest = new StateDescription(new SendAdjustmentRequestState(stateMachine, cardAcceptorController, sessionManager, sharedData));
            var waitAdjustmentResponse = new StateDescription(new WaitAdjustmentResponseState(stateMachine, cardAcceptorController, sharedData));
            var adjustmentErrorState = new StateDescription(new AdjustmentErrorState(stateMachine, cardAcceptorController, sharedData, settings));
            var cancelPayment = new StateDescription(new CancelPaymentState(stateMachine, cardAcceptorController, sessionManager, sharedData));
            var retrunMoney = new StateDescription(new ReturnMoneyState(stateMachine, cardAcceptorController, sessionManager, sharedData));
            var waitTransactionResponse = new StateDescription(new WaitTransactionResponseState(stateMachine, cardAcceptorController));
            var sendSrvSubfunction = new StateDescription(new SendSrvSubfunctionState(stateMachine, cardAcceptorController, sharedData));
            var waitSrvSubfunctionResponse = new StateDescription(new WaitSubfunctionResponse(stateMachine, cardAcceptorController, sharedData));
            var paymentError = new StateDescription(new EnterPaymentErrorState(stateMachine, cardAcceptorController, sharedData, serviceContext, settings));
            var notAvailable = new StateDescription(new NotAvailableState(stateMachine, sessionManager, cardAcceptorController, sharedData));
            var printReceipt = new StateDescription(new PrintReceiptState(stateMachine, sharedData, printerController));
            var waitCancelTransaction = new StateDescription(new WaitCancelTransactionState(stateMachine, cardAcceptorController, sharedData));
            // The revise check printer reads saved check files through fileSystem, the same one
            // SaveRiviseCheck writes to.
            var printReviseCheck = new StateDescription(new PrintReviseCheckState(stateMachine, this.fileSystem, printerController, settings));

            // Successful initialization is the first point where availability is computed and
            // published, followed by OnInitialized.
            initialState.AddEdge(idle, MoneyCollectorControllerEvents.Initialized, () =>
                {
                SetAvailability(IsControllerAvailable());
                OnInitialized();
                });

            // An initialization error reports unavailable; the error state returns to initial only
            // when Initialize is cast.
            initialState.AddEdge(error, MoneyCollectorControllerEvents.InitializeError, () => SetAvailability(false));

            initialState.AddEdge(notAvailable, MoneyCollectorControllerEvents.ControllerDisable, () => SetAvailability(false));
            error.AddEdge(initialState, MoneyCollectorControllerEvents.Initialize);

            // Starting a deposit tells the UI the service is active before the deposit state runs.
            idle.AddEdge(beginDeposit, MoneyCollectorControllerEvents.BeginDeposit, () => serviceContext.Activated());
            // Starting an adjustment marks shared data so terminal messages go to the adjusting
            // screen, and points the current session at the session AdjustDeposit selected.
            idle.AddEdge(sendAdjustmentRequest, MoneyCollectorControllerEvents.BeginAdjustment, () =>
                {
                serviceContext.Activated();
                sharedData.InAdjusting = true;
                sharedData.CurrentSessionId = adjastmentSession.Id;
                });
            // Cancel and return are accepted from idle; cancel is also accepted from notAvailable,
            // which lets the zombie cleanup run while the controller is unavailable.
            idle.AddEdge(cancelPayment, MoneyCollectorControllerEvents.CancelPayment);
            idle.AddEdge(retrunMoney, MoneyCollectorControllerEvents.ReturnMoney);
            idle.AddEdge(sendSrvSubfunction, MoneyCollectorControllerEvents.SendSubfunction);
            // Idle can drop to not-available on a printer, pinpad or revise change, or to error on
            // a card acceptor error.
            idle.AddEdge(notAvailable, MoneyCollectorControllerEvents.ControllerDisable, () => SetAvailability(false));
            idle.AddEdge(error, MoneyCollectorControllerEvents.InitializeError, () => SetAvailability(false));
            idle.AddEdge(printReviseCheck, MoneyCollectorControllerEvents.PrintReviseCheck);

            // Both print outcomes return to idle; only the raised event differs.
            printReviseCheck.AddEdge(idle, MoneyCollectorControllerEvents.ReviseCheckPrinted, () => OnReviseChecksPrinted());
            printReviseCheck.AddEdge(idle, MoneyCollectorControllerEvents.PrintReviseCheckError, () => OnReviseChecksPrinterError());

            // Returning to idle from not-available always publishes availability true.
            notAvailable.AddEdge(idle, MoneyCollectorControllerEvents.ControllerEnable, () => SetAvailability(true));
            // Service subfunctions still run while unavailable, so a successful pinpad test or
            // close of day can make the controller available again.
            notAvailable.AddEdge(sendSrvSubfunction, MoneyCollectorControllerEvents.SendSubfunction);
            notAvailable.AddEdge(cancelPayment, MoneyCollectorControllerEvents.CancelPayment);

            // The deposit flow moves on only when AuthorizeSales has checked the sum and cast
            // SendPaymentRequest.
            beginDeposit.AddEdge(sendPaymentRequest, MoneyCollectorControllerEvents.SendPaymentRequest);
            // A deposit cancelled before the request goes out raises OnPaymentCanceled and marks
            // the session Cancelled.
            beginDeposit.AddEdge(idle, MoneyCollectorControllerEvents.CancelDeposit, () =>
                {
                OnPaymentCanceled();
                sessionManager.UpdateSessionState(sharedData.CurrentSessionId, SessionState.Cancelled);
                });

            beginDeposit.AddEdge(paymentError, MoneyCollectorControllerEvents.PaymentError);
            beginDeposit.AddEdge(notAvailable, MoneyCollectorControllerEvents.ControllerDisable, () => SetAvailability(false));

            // From the payment error state the user can retry the deposit or cancel it, with the
            // same cancel handling as above.
            paymentError.AddEdge(beginDeposit, MoneyCollectorControllerEvents.BeginDeposit);
            paymentError.AddEdge(idle, MoneyCollectorControllerEvents.CancelDeposit, () =>
                {
                OnPaymentCanceled();
                sessionManager.UpdateSessionState(sharedData.CurrentSessionId, SessionState.Cancelled);
                });

            // Once the request is sent, the machine waits for the card result in
            // WaitPaymentResponseState.
            sendPaymentRequest.AddEdge(waitPaymentResponse, MoneyCollectorControllerEvents.WaitResponse);

            // A Finish while waiting for the payment result runs OnFinishAuthorize, which checks
            // the result and raises success or error, then moves to printing the receipt.
            waitPaymentResponse.AddEdge(printReceipt, MoneyCollectorControllerEvents.Finish, OnFinishAuthorize);
            // CancelTransaction comes from cancelTarnsactionTimer or from a purchase or authorize
            // callback that finds the deposit was cancelled.
            waitPaymentResponse.AddEdge(waitCancelTransaction, MoneyCollectorControllerEvents.CancelTransaction);

            // Once the pending transaction is cancelled, the session is marked Cancelled and
            // OnPaymentCanceled is raised.
            waitCancelTransaction.AddEdge(idle, MoneyCollectorControllerEvents.Finish, () =>
                {
                OnPaymentCanceled();
                sessionManager.UpdateSessionState(sharedData.CurrentSessionId, SessionState.Cancelled);
                });

            // Cancel and return share one wait state, whose Finish edge continues the zombie
            // cleanup when it is running.
            cancelPayment.AddEdge(waitTransactionResponse, MoneyCollectorControllerEvents.WaitResponse);

            retrunMoney.AddEdge(waitTransactionResponse, MoneyCollectorControllerEvents.WaitResponse);

            // An adjustment fails to the error state either when sending or when the response
            // times out; from there BeginAdjustment retries the request.
            sendAdjustmentRequest.AddEdge(waitAdjustmentResponse, MoneyCollectorControllerEvents.WaitResponse);
            sendAdjustmentRequest.AddEdge(adjustmentErrorState, MoneyCollectorControllerEvents.ErrorAdjustment);
            // Finish after an adjustment response runs OnFinishAdjustment, which decides between
            // success and error.
            waitAdjustmentResponse.AddEdge(idle, MoneyCollectorControllerEvents.Finish, this.OnFinishAdjustment);
            waitAdjustmentResponse.AddEdge(adjustmentErrorState, MoneyCollectorControllerEvents.ErrorAdjustment);

            adjustmentErrorState.AddEdge(sendAdjustmentRequest, MoneyCollectorControllerEvents.BeginAdjustment);

            // This edge drives the zombie loop: KillZombyTransactions casts CancelPayment for one
            // session, its response ends here, and CheckKillingZombi asks for the next session
            // until none remain.
            waitTransactionResponse.AddEdge(idle, MoneyCollectorControllerEvents.Finish, () => CheckKillingZombi());

            // After the receipt step, a deposit flagged as cancelled still reports
            // OnPaymentCanceled.
            printReceipt.AddEdge(idle, MoneyCollectorControllerEvents.Idle, () =>
                {
                if (sharedData.WasCanceled)
                    {
                    OnPaymentCanceled();
                    }
                });

            // Availability can also be lost during receipt printing, typically by a printer
            // change.
            printReceipt.AddEdge(notAvailable, MoneyCollectorControllerEvents.ControllerDisable, () => SetAvailability(false));

            // Service subfunctions send and then wait; the response handler casts Finish, which
            // returns to idle.
            sendSrvSubfunction.AddEdge(waitSrvSubfunctionResponse, MoneyCollectorControllerEvents.WaitResponse);
            waitSrvSubfunctionResponse.AddEdge(idle, MoneyCollectorControllerEvents.Finish, () => CheckAvailabilityChanged());
            // ControllerEnable here comes from CheckAvailability after a successful close of day;
            // both edges publish availability only if it changed.
            waitSrvSubfunctionResponse.AddEdge(idle, MoneyCollectorControllerEvents.ControllerEnable, () => CheckAvailabilityChanged());

            // Exceptions thrown inside the machine move it to this state, which has no outgoing
            // edges in this setup.
            var unhandledException = new StateDescription(new UnhandledException());
            this.stateMachine.SetOnExceptionState(unhandledException);

            // The initial state is set last, after every edge exists; Start begins the machine
            // from it.
            this.stateMachine.SetInitialState(initialState);
            }

        /// <summary>
        /// Publishes availability only when it differs from the cached value, so repeated service
        /// responses do not raise AvailabilityChanged each time.
        /// </summary>
        private void CheckAvailabilityChanged()
            {
            bool controllerAvailable = IsControllerAvailable();

            if (isAvailable != controllerAvailable)
                {
                SetAvailability(controllerAvailable);
                }
            }

        /// <summary>
        /// Continues the zombie cleanup only when the last KillZombyTransactions found a session.
        /// </summary>
        private void CheckKillingZombi()
            {
            if (sharedData.KillZombi)
                {
                KillZombyTransactions();
                }
            }

        /// <summary>
        /// Raises AvailabilityChanged on every call, even when the value is unchanged.
        /// </summary>
        private void SetAvailability(bool availability)
            {
            log.Debug("Доступность контроллера установлена в {0}".F(availability));
            isAvailable = availability;
            AvailabilityChanged(isAvailable);
            }

        /// <summary>
        /// Sets the flag that makes OnFinishAuthorize cancel a successful authorization.
        /// </summary>
        private void CancelTransaction()
            {
            onCancelTransaction = true;
            }

        /// <summary>
        /// Runs on the Finish edge after an adjustment response. The callback has already marked
        /// the session Calculated for any non-timeout result, so a non-success result is
        /// overwritten here with CalculatingError and reported as error 6.
        /// </summary>
        private void OnFinishAdjustment()
            {
            if (sharedData.TransactionInfo.Result != TransactionResult.Success)
                {
                this.sessionManager.UpdateSessionState(this.sharedData.CurrentSessionId, SessionState.CalculatingError);
                log.Debug("Set OnAdjustmentError");
                OnAdjustmentError(new ErrorDescription(6, "Операция коррекции платежа отвергнута"));
                return;
                }

            // On success the new transaction info is stored on the adjusted session, which is
            // flagged as adjusted so AdjustDeposit refuses it next time (Calculated check).
            this.sessionManager.UpdateSessionTransactionInfo(this.adjastmentSession.Id, this.sharedData.TransactionInfo);
            this.sessionManager.SetSessionAdjastment(this.adjastmentSession.Id);

            this.sessionManager.UpdateSessionState(this.sharedData.CurrentSessionId, SessionState.Calculated);

            log.Debug("Set OnAdjustmentSuccess");
            OnAdjustmentSuccess();
            }

        /// <summary>
        /// Stops both pending timers first so neither can hide the screen or cast CancelTransaction
        /// after the result is handled. Timeout gives error 3, Rejected error 4, any other
        /// non-success error 5; only Success goes on.
        /// </summary>
        private void OnFinishAuthorize()
            {
            this.DisableHideScreenTimer();
            this.cancelTarnsactionTimer.Change(Timeout.Infinite, Timeout.Infinite);

            log.DebugFormat("Входное воздействие: {0}, result {1}", MethodInfo.GetCurrentMethod(), sharedData.TransactionInfo.Result);
            if (sharedData.TransactionInfo.Result == TransactionResult.Timeout)
                {
                OnPaymentTransactionError(new ErrorDescription(3, "Таймаут операции блокировки средств"));
                return;
                }

            if (sharedData.TransactionInfo.Result == TransactionResult.Rejected)
                {
                OnPaymentTransactionError(new ErrorDescription(4, "Операция блокировки средств отвергнута."));
                return;
                }

            if (sharedData.TransactionInfo.Result != TransactionResult.Success)
                {
                log.Warn("Ошибка операции блокировки средств. TransactionInfo.Result: {0}".F(sharedData.TransactionInfo.Result));
                OnPaymentTransactionError(new ErrorDescription(5, "Ошибка операции блокировки средств."));
                return;
                }

            // A successful authorization is reversed on the card acceptor rather than recorded
            // when a cancel was requested.
            if (onCancelTransaction)
                {
                this.sessionManager.UpdateSessionState(sharedData.CurrentSessionId, SessionState.Cancelling);
                cardAcceptorController.CancelPurchase(sharedData.TransactionInfo);
                return;
                }

            // Records the transaction and reports the accepted sum for the current session.
            sessionManager.AddTransactionInfo(sharedData.TransactionInfo);
            OnPaymentTransactionSuccess(ToPaymentDeposit(sharedData.TransactionInfo));
            }

        /// <summary>
        /// The deposit's flag is true when either UseAuthorize or PurchaseByAuthorize is set, the
        /// same rule GetCurrentDeposit uses.
        /// </summary>
        private PaymentDeposit ToPaymentDeposit(TransactionInfo transaction)
            {
            return new PaymentDeposit(sessionManager.GetCurrentSessionId(), transaction.AcceptedSum, settings.UseAuthorize || settings.PurchaseByAuthorize);
            }

        #endregion

        #region IMoneyCollectorController Members

        /// <summary>
        ///     Начать прием платежа
        /// </summary>
        /// <param name="minSum">Минимальная сумма оплаты</param>
        /// <param name="maxSum">Максимальная сумма оплаты</param>
        public void BeginDeposit(Money minSum, Money maxSum)
            {
            // Limits are stored first so AuthorizeSales can check against them; they stay in
            // shared data for the whole deposit.
            log.DebugFormat("Входное воздействие: {0}, MinSum {1}, MaxSum {2}", MethodInfo.GetCurrentMethod(), minSum, maxSum);
            sharedData.MinSum = minSum;
            sharedData.MaxSum = maxSum;

            // If opening the session or an OnOpenSession handler throws, CancelDeposit is cast
            // instead of BeginDeposit.
            try
                {
                // The new session id becomes the current session that every later callback
                // updates.
                sharedData.CurrentSessionId = sessionManager.OpenSession();
                OnOpenSession(this.sharedData.CurrentSessionId);
                stateMachine.CastEvent(MoneyCollectorControllerEvents.BeginDeposit);
                }
            catch (Exception e)
                {
                log.Error("Во время выполнения команды BeginDeposit произошла ошибка:", e);
                stateMachine.CastEvent(MoneyCollectorControllerEvents.CancelDeposit);
                }
            }

        /// <summary>
        ///     Авторизовать продажу на сумму
        /// </summary>
        /// <param name="authorizeSum">Сумма авторизации</param>
        public void AuthorizeSales(Money authorizeSum)
            {
            // AuthorizeSum is stored before the checks, so GetCurrentDeposit reports it even when
            // it is rejected here.
            log.DebugFormat("Входное воздействие: {0}, authorizeSum {1}", MethodInfo.GetCurrentMethod(), authorizeSum);
            sharedData.AuthorizeSum = authorizeSum;

            // Both limits are inclusive: with MinSum 100 and MaxSum 1000, 50 gives error 1, 100
            // and 1000 pass, 1001 gives error 2.
            if (authorizeSum < sharedData.MinSum)
                {
                OnPaymentTransactionError(new ErrorDescription(1, "Сума оплаты меньше минимальной"));
                return;
                }

            if (authorizeSum > sharedData.MaxSum)
                {
                OnPaymentTransactionError(new ErrorDescription(2, "Сума оплаты больше максимально разрешенной"));
                return;
                }

            // SendPaymentRequest has an edge only from the begin deposit state.
            stateMachine.CastEvent(MoneyCollectorControllerEvents.SendPaymentRequest);
            }

        /// <summary>
        ///     Отменить прием платежа
        /// </summary>
        public void CancelDeposit()
            {
            // WasCanceled is set before casting, so purchase or authorize results arriving later
            // take the cancel path.
            log.DebugFormat("Входное воздействие: {0}", MethodInfo.GetCurrentMethod());
            sharedData.WasCanceled = true;
            this.stateMachine.CastEvent(MoneyCollectorControllerEvents.CancelDeposit);

            // WaitPaymentResponseState has no CancelDeposit edge, so the machine stays there; the
            // timer then casts CancelTransaction after twice ShowMessageTimeout, for example 10000
            // ms when it is 5000.
            if (this.stateMachine.CurrentStateDescription.Name == "WaitPaymentResponseState")
                {
                log.Debug("Установка таймера для перехода из ожидания ответа от устройства приема карт.");
                this.cancelTarnsactionTimer.Change(settings.ShowMessageTimeout * 2, Timeout.Infinite);
                }
            }

        /// <summary>
        ///     Корректировать сумму блокировки
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии, в которой производился платеж</param>
        /// <param name="newAmount">Новая сумма</param>
        public void AdjustDeposit(int sessionId, Money newAmount)
            {
            // Adjustment needs an authorize mode; with neither UseAuthorize nor
            // PurchaseByAuthorize it fails with error 7.
            log.DebugFormat("Входное воздействие: {0}", MethodInfo.GetCurrentMethod());

            if (!this.settings.PurchaseByAuthorize && !this.settings.UseAuthorize)
                {
                this.OnAdjustmentError(new ErrorDescription(7, "В текущей конфигурации коррекция платежа запрещена"));
                return;
                }

            // The field is cleared first so a failed lookup never leaves the previous adjustment's
            // session in place.
            this.adjastmentSession = null;
            this.adjastmentSession = this.sessionManager.GetSession(sessionId);

            if (this.adjastmentSession == null)
                {
                OnAdjustmentError(new ErrorDescription(4, "Не найдена сессия для коррекции платежа"));
                return;
                }

            // A session already adjusted is refused with error 5.
            if (this.adjastmentSession.Calculated)
                {
                OnAdjustmentError(new ErrorDescription(5, "Платеж в данной сессии уже скорректирован"));
                return;
                }

            // A copy of the stored transaction info and the new amount go to shared data for the
            // adjustment request.
            sharedData.TransactionInfo = new TransactionInfo(this.adjastmentSession.Info);
            sharedData.AdjustmentAmount = newAmount;

            stateMachine.CastEvent(MoneyCollectorControllerEvents.BeginAdjustment);
            }

        /// <summary>
        ///     Отменить платеж
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии, в которой производился платеж</param>
        public void CancelPayment(int sessionId)
            {
            // Only the session's existence is checked; an unknown id fails with error 4 and
            // nothing is cast.
            log.DebugFormat("Входное воздействие: {0}, sessionId {1}", MethodInfo.GetCurrentMethod(), sessionId);

            Session session = this.sessionManager.GetSession(sessionId);

            if (session == null)
                {
                OnCancelPaymentError(new ErrorDescription(4, "Не найдена сессия для отмены платежа"));
                return;
                }

            // The cancel state works on the current session id and a copy of its stored
            // transaction info.
            sharedData.CurrentSessionId = sessionId;
            sharedData.TransactionInfo = new TransactionInfo(session.Info);

            stateMachine.CastEvent(MoneyCollectorControllerEvents.CancelPayment);
            }

        /// <summary>
        ///     Вернуть средства поверх платежа
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии, в которой производился платеж</param>
        /// <param name="amount">Сумма возврата</param>
        public void ReturnMoney(int sessionId, Money amount)
            {
            // Fails with error 4 if the session is unknown, 5 if already returned and 6 if its
            // stored result is UnexpectedResponse.
            log.DebugFormat("Входное воздействие: {0}, sessionId {1}", MethodInfo.GetCurrentMethod(), sessionId);

            Session session = this.sessionManager.GetSession(sessionId);

            if (session == null)
                {
                OnReturnMoneyError(new ErrorDescription(4, "Не найдена сессия для возврата платежа"));
                return;
                }

            if (session.Returned)
                {
                OnReturnMoneyError(new ErrorDescription(5, "Платеж в данной сессии уже возвращен"));
                return;
                }

            if (session.Info.Result == TransactionResult.UnexpectedResponse)
                {
                OnReturnMoneyError(new ErrorDescription(6, "Отсутствует информация о платеже для возврата."));
                return;
                }

            // The return amount travels in AdjustmentAmount, the same field the adjustment flow
            // uses.
            sharedData.CurrentSessionId = sessionId;
            sharedData.TransactionInfo = new TransactionInfo(session.Info);
            sharedData.AdjustmentAmount = amount;

            stateMachine.CastEvent(MoneyCollectorControllerEvents.ReturnMoney);
            }

        /// <summary>
        ///     Убить зомби
        /// </summary>
        public void KillZombyTransactions()
            {
            // One step of the revise: cancel the next requested session, or close the day when
            // none is left. The loop continues through CheckKillingZombi after each cancel
            // response.
            log.DebugFormat("Входное воздействие: {0}", MethodInfo.GetCurrentMethod());
            Session zombySession = sessionManager.GetNextRequestedSession();

            // KillZombi stays true during the loop and tells the wait state's Finish edge to come
            // back here.
            sharedData.KillZombi = zombySession.IsNotNull();

            if (sharedData.KillZombi)
                {
                // Setting the marker now means a timer tick during the loop leaves it as
                // CloseDayShift instead of switching it to PinPadTest.
                sharedData.CurrentSrvFunction = SrvSubfunction.CloseDayShift;
                sharedData.CurrentSessionId = zombySession.Id;
                sharedData.TransactionInfo = new TransactionInfo(zombySession.Info);
                stateMachine.CastEvent(MoneyCollectorControllerEvents.CancelPayment);
                }
            else
                {
                // No requested session left: the close of day is sent, and its reply is handled in
                // cardAcceptorController_OnSrvSubfunction.
                SendSrvSubfunction(SrvSubfunction.CloseDayShift);
                }
            }

        /// <summary>
        ///     Проверка пинпада
        /// </summary>
        public void TestPinPad()
            {
            log.DebugFormat("Входное воздействие: {0}", MethodInfo.GetCurrentMethod());
            SendSrvSubfunction(SrvSubfunction.PinPadTest);
            }

        /// <summary>
        ///     Проверка хоста
        /// </summary>
        public void TestHost()
            {
            log.DebugFormat("Входное воздействие: {0}", MethodInfo.GetCurrentMethod());
            SendSrvSubfunction(SrvSubfunction.HostTest);
            }

        /// <summary>
        ///     Вызвать меню терминала
        /// </summary>
        public void CallApplicationMenu()
            {
            log.DebugFormat("Входное воздействие: {0}", MethodInfo.GetCurrentMethod());
            SendSrvSubfunction(SrvSubfunction.CallApplicationMenu);
            }

        /// <summary>
        /// Stores the requested subfunction for the send state and the response handler, then casts
        /// SendSubfunction.
        /// </summary>
        private void SendSrvSubfunction(SrvSubfunction function)
            {
            log.DebugFormat("Входное воздействие: {0}, function {1}", MethodInfo.GetCurrentMethod(), function);
            sharedData.CurrentSrvFunction = function;
            stateMachine.CastEvent(MoneyCollectorControllerEvents.SendSubfunction);
            }

        /// <summary>
        ///     Текущий номер сессии
        /// </summary>
        /// <returns>Номер сессии</returns>
        public int GetCurrentSessionId()
            {
            // Passes through to the session manager.
            return sessionManager.GetCurrentSessionId();
            }

        /// <summary>
        ///     Получить данные текущего платежа
        /// </summary>
        /// <returns>Данные платежа</returns>
        public PaymentDeposit GetCurrentDeposit()
            {
            // Returns null when there is no current session; otherwise it builds a deposit from
            // the last authorize sum kept in shared data.
            if (sessionManager.GetCurrentSession().IsNull())
                {
                return null;
                }

            return new PaymentDeposit(sessionManager.GetCurrentSessionId(), this.sharedData.AuthorizeSum, settings.PurchaseByAuthorize || settings.UseAuthorize);
            }

        /// <summary>
        /// Reads the device id from the card acceptor.
        /// </summary>
        public string GetDeviceid()
            {
            return cardAcceptorController.DeviceId;
            }

        #endregion

        #region Delegate handles

        /// <summary>
        /// Any card acceptor error is reported as payment error 100 and sends the machine to the
        /// error state; InitializeError has edges from initial and idle.
        /// </summary>
        private void cardAcceptorController_OnError(TransactionInfo info)
            {
            log.Error("Получено сообщение об ошибке.{0}".F(info.ErrorMessage));
            this.OnPaymentTransactionError(new ErrorDescription(100, info.ErrorMessage));
            this.stateMachine.CastEvent(MoneyCollectorControllerEvents.InitializeError);
            }

        /// <summary>
        /// Updates pinpad availability from every response, handles close-of-day results, then
        /// clears the marker and casts Finish.
        /// </summary>
        private void cardAcceptorController_OnSrvSubfunction(SrvSubfunctionInfo info)
            {
            log.DebugFormat("OnSrvSubfunction. CurrentSrvSubfunction: {0}, Info Result: {1}", sharedData.CurrentSrvFunction, info.Result);

            // These four results mark the pinpad unavailable; any other result, including a
            // rejected one, counts as available.
            if (info.Result == TransactionResult.TransactionError || info.Result == TransactionResult.InvalidResponse || info.Result == TransactionResult.Timeout || info.Result == TransactionResult.UnexpectedResponse)
                {
                isPinpadAvailable = false;
                }
            else
                {
                isPinpadAvailable = true;
                }

            // Only a close of day affects the revise date; a pinpad or host test does not.
            if (sharedData.CurrentSrvFunction == SrvSubfunction.CloseDayShift)
                {
                if (info.Result == TransactionResult.Success)
                    {
                    // A successful close of day records the revise time, saves the check and
                    // re-evaluates availability, which can cast ControllerEnable.
                    sessionManager.SetLastReviseDate(DateTime.Now);
                    this.SaveRiviseCheck(info);
                    this.CheckAvailability();
                    }
                else
                    {
                    // A failed close of day is retried once after RepeatReviseTimeout ms by
                    // rerunning the whole zombie cleanup; 600000 gives a retry ten minutes later.
                    DateTime sheduleTime = DateTime.Now + TimeSpan.FromMilliseconds(settings.RepeatReviseTimeout);
                    this.scheduler.AddSchedule(new OneTimeSchedule(this.KillZombyTransactions, sheduleTime));
                    }
                }

            // The marker is cleared before Finish so the next timer tick sends a pinpad test.
            this.sharedData.CurrentSrvFunction = SrvSubfunction.Empty;
            this.OnSrvSubfunctionResponse(info);
            // The Finish edge from the wait state runs CheckAvailabilityChanged, which publishes
            // any pinpad change found above.
            this.stateMachine.CastEvent(MoneyCollectorControllerEvents.Finish);
            }

        /// <summary>
        /// Serializes the response to XML and writes it to ReviseCheckPath as Check_ followed by
        /// the Ern, for example Check_42.xml for Ern 42.
        /// </summary>
        private void SaveRiviseCheck(SrvSubfunctionInfo info)
            {
            var writer = new StringWriter();
            var serializer = new XmlSerializer(typeof(SrvSubfunctionInfo));
            serializer.Serialize(writer, info);
            string fullReviseFilename = Path.Combine(settings.ReviseCheckPath, "Check_" + info.Ern + ".xml");
            log.Debug("Текущие данные о сверке итогов сохранены в файл: {0}".F(fullReviseFilename));
            fileSystem.WriteAllText(fullReviseFilename, writer.ToString());
            }

        /// <summary>
        /// Cancels any pending hide, including a pending Finish cast, shows the message on the
        /// adjusting or normal screen, then rearms a plain hide after ShowMessageTimeout.
        /// </summary>
        private void cardAcceptorController_OnInfoReceive(InfoMessage info)
            {
            log.DebugFormat("OnInfoReceive. Info Id: {0}, message: {1}", info.ServerStatusId, info.ServerStatusIdMessage);
            DisableHideScreenTimer();

            // InAdjusting is set by the BeginAdjustment edge and chooses the adjusting screen.
            if (sharedData.InAdjusting)
                {
                serviceContext.ShowAdjustingTerminalInfoMessage(info.ServerStatusIdMessage);
                }
            else
                {
                serviceContext.ShowTerminalInfoMessage(info.ServerStatusIdMessage);
                }

            hideScreenTimer.Change(settings.ShowMessageTimeout, Timeout.Infinite);
            }

        /// <summary>
        /// Clears castFinish and stops the hide timer; the null check covers calls before the
        /// constructor has created the timer.
        /// </summary>
        private void DisableHideScreenTimer()
            {
            if (hideScreenTimer != null)
                {
                castFinish = false;
                hideScreenTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }

        /// <summary>
        /// Marks the session Returned on success and ReturnRejected otherwise, then casts Finish to
        /// leave the wait state.
        /// </summary>
        private void cardAcceptorController_OnReturnMoney(TransactionInfo info)
            {
            sharedData.TransactionInfo = info;

            if (info.Result == TransactionResult.Success)
                {
                sessionManager.UpdateSessionState(sharedData.CurrentSessionId, SessionState.Returned);
                }
            else
                {
                sessionManager.UpdateSessionState(sharedData.CurrentSessionId, SessionState.ReturnRejected);
                }
            
            stateMachine.CastEvent(MoneyCollectorControllerEvents.Finish);
            }

        /// <summary>
        /// Handles a purchase result: a cancelled deposit goes to cancellation whatever the result,
        /// success marks Accepted and hides the screen, anything else marks Rejected and shows an
        /// error whose close action casts Finish.
        /// </summary>
        private void cardAcceptorController_OnPurchase(TransactionInfo info)
            {
            log.DebugFormat("Входное воздействие: {0}, info.Result {1}", MethodInfo.GetCurrentMethod(), info.Result);

            DisableHideScreenTimer();
            sharedData.TransactionInfo = info;

            // WasCanceled wins over the result, so even a rejected purchase is marked Cancelling
            // and CancelTransaction is cast.
            if (sharedData.WasCanceled)
                {
                sessionManager.UpdateSessionState(sharedData.CurrentSessionId, SessionState.Cancelling);
                this.stateMachine.CastEvent(MoneyCollectorControllerEvents.CancelTransaction);
                return;
                }

            if (info.Result == TransactionResult.Success)
                {
                sessionManager.UpdateSessionState(sharedData.CurrentSessionId, SessionState.Accepted);
                serviceContext.HideScreen();
                stateMachine.CastEvent(MoneyCollectorControllerEvents.Finish);
                }
            else
                {
                sessionManager.UpdateSessionState(sharedData.CurrentSessionId, SessionState.Rejected);
                serviceContext.ShowCardOperationError(() =>
                    {
                    serviceContext.HideScreen();
                    DisableHideScreenTimer();
                    stateMachine.CastEvent(MoneyCollectorControllerEvents.Finish);
                    });
                }

            // The hide timer is armed on both the success and rejected paths, so it can hide the
            // screen and cast Finish if the error dialog is not closed first.
            castFinish = true;
            hideScreenTimer.Change(settings.ShowMessageTimeout, Timeout.Infinite);
            }

        /// <summary>
        /// Marks the session Cancelled on success and CancelRejected otherwise, then casts Finish.
        /// </summary>
        private void cardAcceptorController_OnCancelPurchase(TransactionInfo info)
            {
            sharedData.TransactionInfo = info;

            if (info.Result == TransactionResult.Success)
                {
                sessionManager.UpdateSessionState(sharedData.CurrentSessionId, SessionState.Cancelled);
                }
            else
                {
                sessionManager.UpdateSessionState(sharedData.CurrentSessionId, SessionState.CancelRejected);
                }

            stateMachine.CastEvent(MoneyCollectorControllerEvents.Finish);
            }

        /// <summary>
        /// Only a timeout counts as an adjustment error here; every other result marks the session
        /// Calculated and casts Finish, and OnFinishAdjustment then checks the result itself.
        /// </summary>
        private void cardAcceptorController_OnAdjustment(TransactionInfo info)
            {
            log.DebugFormat("Входное воздействие: {0}, info.Result {1}", MethodInfo.GetCurrentMethod(), info.Result);
            sharedData.TransactionInfo = info;

            if (info.Result == TransactionResult.Timeout)
                {
                sessionManager.UpdateSessionState(sharedData.CurrentSessionId, SessionState.CalculatingError);
                stateMachine.CastEvent(MoneyCollectorControllerEvents.ErrorAdjustment);
                return;
                }

            sessionManager.UpdateSessionState(sharedData.CurrentSessionId, SessionState.Calculated);

            stateMachine.CastEvent(MoneyCollectorControllerEvents.Finish);
            }

        /// <summary>
        /// Handles the authorize result for a deposit; unlike the purchase handler, a cancel is
        /// carried out only when the authorization succeeded.
        /// </summary>
        private void RaiseOnAuthorizeSuccess(TransactionInfo info)
            {
            log.DebugFormat("Входное воздействие: {0}, info.Result {1}", MethodInfo.GetCurrentMethod(), info.Result);

            DisableHideScreenTimer();
            sharedData.TransactionInfo = info;

            if (sharedData.WasCanceled && info.Result == TransactionResult.Success)
                {
                sessionManager.UpdateSessionState(sharedData.CurrentSessionId, SessionState.Cancelling);
                this.stateMachine.CastEvent(MoneyCollectorControllerEvents.CancelTransaction);
                return;
                }

            // Success marks the session Accepted and casts Finish at once; no hide timer is armed
            // on this path.
            if (info.Result == TransactionResult.Success)
                {
                serviceContext.HideScreen();
                sessionManager.UpdateSessionState(sharedData.CurrentSessionId, SessionState.Accepted);
                stateMachine.CastEvent(MoneyCollectorControllerEvents.Finish);
                return;
                }

            // An invalid receipt number is only logged; the result is still handled as a rejection
            // below.
            if (info.ResponseCode == TransactionResponseCodes.InvalidReceiptNumber)
                {
                log.Warn("Неверный номер чека в запросе операции с картой.");
                }

            // The error dialog call goes through AsyncRunner, unlike the purchase handler, which
            // calls ShowCardOperationError directly.
            sessionManager.UpdateSessionState(sharedData.CurrentSessionId, SessionState.Rejected);
            AsyncRunner.Run(() => serviceContext.ShowCardOperationError(() =>
                                {
                                serviceContext.HideScreen();
                                DisableHideScreenTimer();
                                stateMachine.CastEvent(MoneyCollectorControllerEvents.Finish);
                                }));

            log.Debug("Set timer for hide screen with castFinish == true");
            // If the dialog is not closed within ShowMessageTimeout, the hide timer closes the
            // screen and casts Finish itself.
            castFinish = true;
            hideScreenTimer.Change(settings.ShowMessageTimeout, Timeout.Infinite);
            }

        /// <summary>
        /// Disposes the card acceptor controller; the timers and the scheduler are not disposed
        /// here.
        /// </summary>
        public void Dispose()
            {
            this.cardAcceptorController.Dispose();
            }

        #endregion
        }
    }
