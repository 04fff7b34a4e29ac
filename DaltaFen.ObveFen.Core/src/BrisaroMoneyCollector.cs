/*
 * Adapts a card-payment controller to the money-collector, card-acceptor, service and service-menu
 * contracts. The constructor subscribes to the controller's events and registers readable
 * properties and callable operations. Start starts the controller and then publishes this object
 * on the bus through four publishers. Controller events are turned into this class's own events
 * through AsyncRunner.Run, and inbound deposit calls are forwarded to the controller. Controller
 * availability switches the service and money-collector publishers. Those publishers exist only
 * after Start, so availability changes that arrive earlier are only logged.
 */
using System;
using System.Linq;
using System.Reflection;
using DaltaFen.Foundation.Common.Infrastructure;
using DaltaFen.Foundation.Common.Util;
using DaltaFen.Foundation.Common.Utils;
using DaltaFen.Foundation.FiscalPrinterInterface;
using DaltaFen.Foundation.MoneyCollectorInterface;
using DaltaFen.Foundation.ServiceInterface;
using DaltaFen.Foundation.ServiceMenuInterface;
using DaltaFen.ServiceBroker;
using DaltaFen.Foundation.Common;
using DaltaFen.Foundation.ServiceMenuInterface.Attributes;
using DaltaFen.Foundation.CardAcceptorInterface;
using DaltaFen.ServiceBroker.BusController;
using DaltaFen.ObveFen.Interface;
using Property = DaltaFen.Foundation.ServiceInterface.Property;
using LoggingFoundation;

namespace DaltaFen.ObveFen.Core
{
    /// <summary>
    /// Сервис приема платежных карт Brisaro
    /// </summary>
    public class BrisaroMoneyCollector : IMoneyCollector, IService, IActivatable, IServiceMenu, ICardAcceptor, ICardAcceptor15
    {
        /// <summary>
        /// Name returned by GetServiceName.
        /// </summary>
        public static readonly string PublicServiceName = "BrisaroCardAcceptor";
        private IMoneyCollectorController controller;
        private Publisher moneyCollectorPublisher;
        private Publisher servicePublisher;
        private Publisher serviceMenuPublisher;
        private Publisher contextPublisher;
        /// <summary>
        /// Lock taken around property refreshes and reads in GetProperties, GetProperty and the
        /// service-subfunction handler.
        /// </summary>
        private object syncObj = new object();
        /// <summary>
        /// Written only by the service publisher's availability callback set up in Start, and read
        /// through ServiceAvailable.
        /// </summary>
        private bool serviceAvailable;
        private readonly PropertyController serviceProperties;
        /// <summary>
        /// Type string stamped on every Deposit built by ToDeposit.
        /// </summary>
        private const string DepositType = "Card";
        /// <summary>
        /// Reset to an empty Money by BeginDeposit and set to the requested amount by
        /// AuthorizeSales.
        /// </summary>
        private Money currentAuthorizeAmount;
        /// <summary>
        /// Text of the last service-command result, exposed as the ServiceCommandResult property;
        /// it stays "Undefined" until the first subfunction response.
        /// </summary>
        private string currentSrvResult = "Undefined";
        /// <summary>
        /// Overwritten with the error text on each payment transaction error and exposed as the
        /// CurrendError property.
        /// </summary>
        private string currentErrorDescription = "Ошибок нет";
        private IDependencyStorage dependencyStorage;
        /// <summary>
        /// Published under its own bus entry in Start, separately from this object.
        /// </summary>
        private readonly IBrisaroPresenter presenter;
        /// <summary>
        /// Created in Start to publish this object as IMoneyCollector with an IFiscalPrinter
        /// dependency.
        /// </summary>
        private DBusController<IMoneyCollector> publisherController;
        /// <summary>
        /// Logger named after the declaring type.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(
        MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="controller"></param>
        /// <param name="dependencyStorage"></param>
        /// <param name="presenter"></param>
        public BrisaroMoneyCollector(IMoneyCollectorController controller, IDependencyStorage dependencyStorage, IBrisaroPresenter presenter)
        {
            this.controller = controller;
            this.dependencyStorage = dependencyStorage;
            this.presenter = presenter;

            // Handlers are attached here, before Start calls controller.Start, so events raised
            // while the controller starts are already received.
            this.controller.OnOpenSession += this.controller_OnOpenSession;
            this.controller.OnPaymentCanceled += this.controller_OnDepositCanceled;
            this.controller.OnPaymentTransactionSuccess += this.ControllerOnPaymentTransactionSuccess;
            this.controller.OnPaymentTransactionError += this.ControllerOnPaymentTransactionError;
            this.controller.OnSrvSubfunctionResponse += this.controller_OnSrvSubfunctionResponse;
            this.controller.AvailabilityChanged += this.controller_AvailabilityChanged; 
            this.controller.OnReviseChecksPrinted += this.controller_OnReviseChecksPrinted;
            this.controller.OnAdjustmentSuccess += this.controller_OnAdjustmentSuccess;
            this.controller.OnAdjustmentError += this.controller_OnAdjustmentError;

            // Характеристики сервиса
            serviceProperties = new PropertyController();

            // Properties are registered as getter lambdas, so each refresh rereads the live
            // values; Activate reads the serial number to decide whether the terminal is
            // connected.
            serviceProperties.RegisterProperty("BrisaroDeviceSerialNumber", () => this.controller.GetDeviceid());
            serviceProperties.RegisterProperty("ServiceCommandResult", () => this.GetSrvCommandResult(), "Результат выполнения сервисной команды");
            serviceProperties.RegisterProperty("CurrendError", () => this.GetCurrendError(), "Текущая ошибка сервиса");
            // Operations run by name through InvokeOperation, for example "ServiceCommand:
            // CheckResume", and each calls the matching Send method below.
            serviceProperties.RegisterOperation("ServiceCommand: ApplicationMenu", () => { this.SendAppMenuCommand(); }, "Вызвать меню приложения");
            serviceProperties.RegisterOperation("ServiceCommand: CheckResume", () => { this.SendCheckResumeCommand(); }, "Сверка итогов");
            serviceProperties.RegisterOperation("ServiceCommand: TestBankHost", () => { this.SendTestBankHostCommand(); }, "Тест банковского хоста");
            serviceProperties.RegisterOperation("ServiceCommand: TestBrisaroDevice", () => { this.SendTestBrisaroCommand(); }, "Тест устройства Brisaro");
            serviceProperties.RegisterOperation("ServiceCommand: PrintReviseChecks", () => { this.PrintReviseChecks(); }, "Распечатать чеки сверки");
        }

        /// <summary>
        /// An adjustment error is raised only as the general OnError; unlike a payment error, it
        /// does not change currentErrorDescription.
        /// </summary>
        private void controller_OnAdjustmentError(ErrorDescription error)
        {
            log.Debug($"Входное воздействие: {MethodBase.GetCurrentMethod()}, error: {error}");
            AsyncRunner.Run(() =>
            {
                this.OnError(error);
            });
        }

        /// <summary>
        /// A successful adjustment carries no data and is reported as a bare OnAdjustmentDeposit.
        /// </summary>
        private void controller_OnAdjustmentSuccess()
        {
            log.Debug($"Входное воздействие: {MethodBase.GetCurrentMethod()}");
            AsyncRunner.Run(() =>
            {
                this.OnAdjustmentDeposit();
            });
        }

        /// <summary>
        /// Сообщение о завершении печати чека сверки итогов
        /// </summary>
        private void controller_OnReviseChecksPrinted()
        {
            // The notice is only logged and raises no event.
            log.Debug($"Получено извещение о завершении печати чека сверки.");
        }

        /// <summary>
        /// Печать чеков для сверки итогов
        /// </summary>
        private void PrintReviseChecks()
        {
            // Runs through AsyncRunner.Run, like the other service commands.
            AsyncRunner.Run(() => { this.controller.PrintReviseChecks(); });
        }

        /// <summary>
        /// Properties are refreshed only when the service becomes available, so values such as the
        /// serial number are reread after a reconnect. Both publishers are null until Start has
        /// run.
        /// </summary>
        void controller_AvailabilityChanged(bool state)
        {
            log.Debug($"Доступность сервиса установлена в {state}");
            if (state)
            {
                serviceProperties.UpdateProperties();
            }
            if (servicePublisher != null)
            {
                servicePublisher.Available = state;
                log.Debug($"servicePublisher.Available set to {state}");
            }
            else
            {
                log.Info($"servicePublisher is null!!!");
            }
            if (moneyCollectorPublisher != null)
            {
                moneyCollectorPublisher.Available = state;
                log.Debug($"moneyCollectorPublisher.Available set to {state}");
            }
            else
            {
                log.Info($"moneyCollectorPublisher is null!!!");
            }
        }

        /// <summary>
        /// Передача команды <b>Тест устройства Brisaro</b>
        /// </summary>
        private void SendTestBrisaroCommand()
        {
            // The TestBrisaroDevice operation maps to controller.TestPinPad.
            log.Debug($"Входное воздействие: {MethodBase.GetCurrentMethod()}");
            AsyncRunner.Run(() =>
            {
                this.controller.TestPinPad();
            });
        }

        /// <summary>
        /// Передача команды <b>Тест банковского эквайрера</b>
        /// </summary>
        private void SendTestBankHostCommand()
        {
            log.Debug($"Входное воздействие: {MethodBase.GetCurrentMethod()}");
            AsyncRunner.Run(() =>
            {
                this.controller.TestHost();
            });
        }

        /// <summary>
        /// Передача команды <b>Сверка итогов</b>
        /// </summary>
        private void SendCheckResumeCommand()
        {
            log.Debug($"Входное воздействие: {MethodBase.GetCurrentMethod()}");
            AsyncRunner.Run(() =>
            {
                // The CheckResume operation is carried out by controller.KillZombyTransactions.
                this.controller.KillZombyTransactions();
            });
        }

        /// <summary>
        /// Передача команды <b>Вызов меню приложения</b>
        /// </summary>
        private void SendAppMenuCommand()
        {
            log.Debug($"Входное воздействие: {MethodBase.GetCurrentMethod()}");
            AsyncRunner.Run(() =>
            {
                this.controller.CallApplicationMenu();
            });
        }

        /// <summary>
        /// Stores the result's enum text and then refreshes properties under syncObj, so the next
        /// property read shows the new ServiceCommandResult.
        /// </summary>
        private void controller_OnSrvSubfunctionResponse(SrvSubfunctionInfo info)
        {
            currentSrvResult = info.Result.ToString();
            lock (syncObj)
            {
                serviceProperties.UpdateProperties();
            }
        }
        /// <summary>
        /// Получение результата последней сервисной команды
        /// </summary>
        /// <returns></returns>
        private string GetSrvCommandResult()
        {
            return currentSrvResult;
        }

        private string GetCurrendError()
        {
            return currentErrorDescription;
        }

        /// <summary>
        /// A cancel reported by the terminal is passed on as OnCancelDeposit.
        /// </summary>
        private void controller_OnDepositCanceled()
        {
           log.Debug($"Входное воздействие: {MethodBase.GetCurrentMethod()}");
           
           AsyncRunner.Run(() =>
           {
              OnCancelDeposit();
           });
        }

        private void ControllerOnPaymentTransactionError(ErrorDescription error)
        {
            log.Debug($"Входное воздействие: {MethodBase.GetCurrentMethod()}, error: {error}");
            // Stored before the events are raised, so the next property refresh shows this error
            // in CurrendError.
            currentErrorDescription = error.ToString();
            // Raised twice, as OnAuthorizeError for the payment and as OnError for the service,
            // each through its own AsyncRunner.Run call.
            AsyncRunner.Run(() =>
            {
                this.OnAuthorizeError(error);
            });
            AsyncRunner.Run(() => 
            {
                this.OnError(error);
            });
        }

        private void ControllerOnPaymentTransactionSuccess(PaymentDeposit info)
        {
            log.DebugFormat("Входное воздействие: {0}", MethodBase.GetCurrentMethod());

            // The terminal's successful payment is converted by ToDeposit and committed here, with
            // no call from the client needed.
            AsyncRunner.Run(() =>
            {
                OnCommitDeposit(ToDeposit(info));
            });
        }

        /// <summary>
        /// A session opened by the terminal both starts a deposit, tagged as SessionId("Brisaro",
        /// sessionId), and reports the service as activated.
        /// </summary>
        private void controller_OnOpenSession(int sessionId)
        {
            log.Debug($"Входное воздействие: {MethodBase.GetCurrentMethod()}");
            AsyncRunner.Run(() =>
            {
                OnDepositStarted(ToSessionId(sessionId));
            });
            AsyncRunner.Run(() =>
            {
                OnActivated();
            });
        }

        /// <summary>
        /// Every event starts with an empty delegate, so raising it without subscribers needs no
        /// null check.
        /// </summary>
        public event DepositStartedHandler OnDepositStarted = delegate { };
        public event VoidHandler OnResumed = delegate { }; 
        public event RequestDepositHandler OnRequestDeposit = delegate { };
        public event Action<Deposit> OnCommitDeposit = delegate { };
        public event VoidHandler OnAdjustmentDeposit = delegate { };
        public event VoidHandler OnCancelDeposit = delegate { };
        public event DepositHandler OnDeposit = delegate { };
        public event EnableHandler OnDepositActionsEnabled = delegate { };
        public event Action OnCollectionStarted = delegate { };
        /// <summary>
        /// Raised only from the service publisher's availability callback in Start.
        /// </summary>
        public event AvailabilityChanged AvailabilityChanged = delegate { };
        public event VoidHandler OnActivated = delegate { };
        public event VoidHandler OnDeactivated = delegate { };
        public event ErrorHandler OnError = delegate { };
        public event PropertiesChangedHandler OnPropertiesChanged = delegate { };
        public event Action PropertiesChanged = delegate { };
        public event ErrorHandler OnAuthorizeError= delegate { };
            
        /// <summary>
        /// Запуск
        /// </summary>
        public void Start()
        {
            log.Debug("StartBrisaroPaymentDevice service");
            // the controller enters its initial state (terminal connection) before the printer's interest can reach it
            controller.Start();

            // The money-collector entry gets ".BrisaroMoneyCollector" appended to its bus name and
            // "/BrisaroMoneyCollector" to its path.
            moneyCollectorPublisher = new Publisher();

            publisherController = new DBusController<IMoneyCollector>(dependencyStorage, moneyCollectorPublisher);
            publisherController.BusName += ".BrisaroMoneyCollector";
            publisherController.BusPath += "/BrisaroMoneyCollector";
            publisherController.AddInterface<IMoneyCollector>();
            publisherController.AddDependency<IFiscalPrinter >();
            publisherController.Publish(this);
            // Published as unavailable; controller_AvailabilityChanged switches it later.
            moneyCollectorPublisher.Available = false;

            // A second entry exposes ICardAcceptor15. Its availability callback copies the state
            // into serviceAvailable and raises AvailabilityChanged.
            ServiceEntry<BrisaroMoneyCollector> cardAcceptor15 = new ServiceEntry<BrisaroMoneyCollector>();
            cardAcceptor15.BusName += ".CardAcceptor15";
            cardAcceptor15.BusPath += "/CardAcceptor15";
            cardAcceptor15.AddInterface<ICardAcceptor15>();
            servicePublisher = new Publisher();
            servicePublisher.OnChangingAvailability += state =>
                                                       {
                                                           log.DebugFormat("Service publisher switched to {0}", state);
                                                           serviceAvailable = state;
                                                           AvailabilityChanged.Invoke(state);
                                                       };
            servicePublisher.Publish(this, cardAcceptor15);
            servicePublisher.Available = false;

            // The service menu is published as available at once, without waiting for terminal
            // availability.
            var serviceMenu = new ServiceEntry<BrisaroMoneyCollector>();
            serviceMenu.AddInterface<IServiceMenu>();
            serviceMenu.BusName += ".ServiceMenu";
            serviceMenu.BusPath += "/ServiceMenu";
            serviceMenuPublisher = new Publisher();
            serviceMenuPublisher.Publish(this, serviceMenu);
            serviceMenuPublisher.Available = true;
            
            var pres = new ServiceEntry<BrisaroMoneyCollector>();
            pres.AddInterface<IBrisaroPresenter>();
            pres.BusName += ".BrisaroPresenter";
            pres.BusPath += "/BrisaroPresenter";
            contextPublisher = new Publisher();
            // The presenter object, not this collector, is published under IBrisaroPresenter.
            contextPublisher.Publish(presenter, pres);
            contextPublisher.Available = true;
            
            // Called last, after every entry has been published.
            serviceMenuPublisher.RunIterations();
        }

        #region ICardAcceptor15 implementation

        public void BeginDeposit(Money minSum, Money maxSum)
        {
            log.Debug($"Входное воздействие: {MethodBase.GetCurrentMethod()}");
            // Clears the amount from any earlier authorization before the new limits go to the
            // controller.
            currentAuthorizeAmount = new Money();
            controller.BeginDeposit(minSum, maxSum);
        }

        public void EndDeposit()
        {
            log.Debug($"Входное воздействие: {MethodBase.GetCurrentMethod()}");
            // The controller is not called here; the method only raises OnDeactivated.
            AsyncRunner.Run(() => 
            {
                OnDeactivated();
            });
        }

        public void ResumeDeposit()
        {
            // Apart from logging, this does nothing.
            log.Debug($"Входное воздействие: {MethodBase.GetCurrentMethod()}");
        }

        public void RequestDeposit()
        {
            log.Debug($"Входное воздействие: {MethodBase.GetCurrentMethod()}");
            AsyncRunner.Run(() =>
            {
                // Reports the deposit as the controller currently holds it, converted by
                // GetCurrentDeposit.
                OnRequestDeposit(GetCurrentDeposit());
            });
        }

        /// <summary>
        /// Карточный платеж фиксируется сам по ответу терминала (OnCommitDeposit), поэтому здесь только протоколируется вызов.
        /// </summary>
        public void CommitDeposit()
        {
            log.Debug($"Входное воздействие: {MethodBase.GetCurrentMethod()}");
        }

        public void CancelDeposit()
        {
            log.Debug($"Входное воздействие: {MethodBase.GetCurrentMethod()}");
            controller.CancelDeposit();
        }

        public void AdjustDeposit(SessionId sessionId, Money newAmount)
        {
            log.Debug($"Входное воздействие: {MethodBase.GetCurrentMethod()}");
            // Only the numeric part of the SessionId reaches the controller; its "Brisaro" name is
            // dropped.
            controller.AdjustDeposit(sessionId.sessionId, newAmount);
        }

        public Deposit GetCurrentDeposit()
        {
            log.Debug($"Входное воздействие: {MethodBase.GetCurrentMethod()}");
            var payment = controller.GetCurrentDeposit();
            return ToDeposit(payment);
        }

        /// <summary>
        /// Example: PaymentDeposit(42, sum, true) gives type "Card", an empty descriptor, moneys
        /// [sum], isAdjustable true and SessionId("Brisaro", 42). A null payment gives an empty
        /// moneys array, session id -1, and isAdjustable left at its default.
        /// </summary>
        private Deposit ToDeposit(PaymentDeposit payment)
        {
            var result = new Deposit();
            result.type = DepositType;
            result.descriptor = string.Empty;
            if (payment.IsNotNull())
            {
                result.isAdjustable = payment.IsAdjustable;
                result.moneys = new[] { payment.Sum };
                result.sessionId = ToSessionId(payment.Id);
            }
            else
            {
                result.moneys = new Money[]{};
                result.sessionId = ToSessionId(-1);
            }
            return result;
        }

        private SessionId ToSessionId(int id)
        {
            // Every session id produced by this class carries the "Brisaro" name.
            return new SessionId("Brisaro", id);
        }

        #endregion

        #region IService implementation

        public string GetServiceName()
        {
            return PublicServiceName;
        }

        public void InvokeOperation(string operationName)
        {
            // The name must match one registered in the constructor, such as "ServiceCommand:
            // TestBankHost".
            serviceProperties.InvokeOperation(operationName);
        }

        #endregion

        #region IServiceMenu implementation

        public ServiceMenuInfo ServiceMenuInfo
        {
            get
            {
                // The version text is taken from the runtime type through PrintingHelper.
                return new ServiceMenuInfo("Сервис приема платежных карт", PrintingHelper.GetPrintableVersion(GetType()),
                                           "");
            }
        }

        #endregion

        public bool ServiceAvailable
        {
            get { return serviceAvailable; }
        }

        public void Activate()
        {
            log.Debug($"Входное воздействие: {MethodBase.GetCurrentMethod()}");
            try
            {
                // An empty serial number means no terminal connection, and NoConnection is raised.
                // If reading the property throws, InternalError is raised instead.
                if (serviceProperties.GetProperty("BrisaroDeviceSerialNumber").Value == string.Empty)
                {
                    AsyncRunner.Run(() => OnError(ServiceErrors.NoConnection));
                }
                else
                {
                    AsyncRunner.Run(() => OnActivated());
                }
            }
            catch (Exception)
            {
                AsyncRunner.Run(() => OnError(ServiceErrors.InternalError));
            }
        }

        public void Deactivate()
        {
            log.Debug($"Входное воздействие: {MethodBase.GetCurrentMethod()}");
            AsyncRunner.Run(() => OnDeactivated());
        }

        public Property[] GetProperties()
        {
            lock (syncObj)
            {
                log.Debug($"Запрос свойств.");
                // Every getter is reread under the lock before the snapshot array is returned.
                serviceProperties.UpdateProperties();
                return serviceProperties.GetProperties().ToArray();
            }
        }

        public Property GetProperty(string name)
        {
            lock (syncObj)
            {
                log.Debug($"Входное воздействие: {MethodBase.GetCurrentMethod()}");                            
                // No refresh is done here, so the value is the one from the last UpdateProperties.
                return serviceProperties.GetProperty(name); 
            }
        }

        public void AuthorizeSales(Money amount)
        {
            log.Debug($"Входное воздействие: {MethodBase.GetCurrentMethod()}, amount: {amount}");
            AsyncRunner.Run(() =>
            {
                // OnCollectionStarted is queued before the amount is stored and sent to the
                // controller.
                this.OnCollectionStarted();
            });
            currentAuthorizeAmount = amount;
            controller.AuthorizeSales(amount);
        }

        public void Dispose()
        {
            // Only the controller is disposed here.
            controller.Dispose();
        }
    }
}
