/*
 * Connects an IBrisaroPresenter service, obtained through the service broker, to a set of screen
 * widgets and two user buttons. The constructor registers a soft dependency, and the broker then
 * calls OnInterestChanged whenever that dependency is satisfied or lost. Activation stores the
 * presenter in the shared service field and subscribes to its events, each of which switches the
 * visible screen or fills a message label. Deactivation clears the field and unsubscribes. The
 * numeric pad edits the sum text, and the Proceed and Cancel clicks forward to the presenter on a
 * background run. Initialize must run before any events arrive, because the handlers use
 * nbPaymentSum.
 */
using System;
using System.Reflection;
using LoggingFoundation;
using DaltaFen.Facet.AdapterInterface;
using DaltaFen.Facet.WidgetInterface;
using DaltaFen.Foundation.Common;
using DaltaFen.Foundation.Common.Infrastructure;
using DaltaFen.ServiceBroker;
using DaltaFen.ObveFen.Interface;
using ActionLogging = DaltaFen.Facet.AdapterInterface.ActionLogging;

namespace DaltaFen.ObveFen.FacetAdapter
{
    public class BrisaroFacetAdapter : ConventionalAdapterBase, IAdapter
    {
        #region LogoSection
        static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        public static readonly string LoggingSourceName = "BrisaroFacetAdapter";

        #endregion LogoSection

        /// <summary>
        /// Each non-negative value is an index into the Widgets array. None (-1) is passed to
        /// ShowScreen when the service wants no screen shown.
        /// </summary>
        private enum Screens
        {
            None = -1,
            Background = 0,
            InsertCard = 1,
            EnterPaymentSum = 2,
            OperationInProgress = 3,
            ShowInfoMessage = 4, 
            ShowTerminalInfoMessage=5,
            CardOperationError = 6,
            ShowAdjustTerminalInfoMessage = 7,
        }

        //Добавлено для отображения суммы списывания
        private ITextDisplay nbPaymentSum;
        private IInputSource nPad;
        private IBrisaroPresenter service;

        public BrisaroFacetAdapter()
        {
            // The entry starts unavailable and only reports interest in IBrisaroPresenter; the
            // presenter itself is fetched later, in ActivateFacetAdapter.
            var entry = new ServiceEntry<BrisaroFacetAdapter>(OnInterestChanged);

            entry.IsAvailable = false;
            entry.AddSoftDependency<IBrisaroPresenter>();
            
            var parameters = new AdapterParameters<BrisaroFacetAdapter>(this, entry);

            SetParameters(parameters);
        }

        public override void Initialize(IRootFrame rootFrame, IInterfaceBuilder interfaceBuilder, ActionLogging.IActionLogger actionLogger)
        {
            base.Initialize(rootFrame, interfaceBuilder,actionLogger);
            // The lookup has to happen before GetNumPad, which throws if this display or the pad
            // widget is missing from the EnterPaymentSum screen.
            nbPaymentSum = Widgets[(int)Screens.EnterPaymentSum].GetChildWidget("nbPaymentSum") as ITextDisplay;
            GetNumPad();
            
        }

        //Добавлено для отображения суммы списывания
        private void GetNumPad()
        {
            nPad = Widgets[(int)Screens.EnterPaymentSum].GetChildWidget("nPad") as IInputSource;

            if (nPad.IsNull()) throw new ApplicationException("Input source was not found. Element name nPad.");
            if (nbPaymentSum.IsNull()) throw new ArgumentException("Text display was not found. Element name nbPaymentSum.");

            // Each pad symbol is appended to the display text, so pressing "2", "5", "0" builds
            // "250". GetCurrentSum later parses this text.
            nPad.SymbolClicked+= symbol =>
            {
                nbPaymentSum.Text = nbPaymentSum.Text + symbol;
            };

            nPad.ClearClicked+=() =>
            {
                nbPaymentSum.Text = string.Empty;
            };

            nPad.BackspaceClicked +=() =>
                                        {
                                            // This guard keeps Backspace on an empty field from
                                            // calling Substring with a length of -1.
                                            if (nbPaymentSum.Text.Length > 0)
                                                nbPaymentSum.Text = nbPaymentSum.Text.Substring(0, nbPaymentSum.Text.Length - 1);
                                        };
        }

        public void ProceedClick(object sender)
        {
            LogUserAction("Нажата кнопка продолжить");
            AsyncRunner.Run(() =>
            {
                // The field is copied inside the background action, so the null check and the call
                // use the same reference even if DeactivateFacetAdapter sets service to null
                // meanwhile.
                var presenter = service;
                if (presenter != null)
                    presenter.Proceed(GetCurrentSum());
            });
        }

        private Money GetCurrentSum()
        {
            int sum;

            // If parsing fails, TryParse leaves sum at 0, so an empty or non-numeric field is
            // logged and sent as a zero amount.
            if (!int.TryParse(nbPaymentSum.Text, out sum))
                log.WarnFormat("Ошибка преобразования значения поля nbPaymentSum.Text {0} в число. ", nbPaymentSum.Text);
                
            // Whole units from the display become hundredths, for example "250" gives a Money of
            // 25000.
            return new Money(Money.CurrencyCodes.RUR, sum*100);
        }

        public void CancelClick(object sender)
        {
            LogUserAction("Нажата кнопка отмена");
            AsyncRunner.Run(() =>
            {
                var presenter = service;
                if (presenter != null)
                    presenter.Cancel();
            });
        }

        private void LogUserAction(string message)
        {
            ActionLogger.Log(new ActionLogging.UserAction(LoggingSourceName, message));
        }

        /// <summary>
        /// Called by the broker when the soft dependency's satisfaction changes. The order matters:
        /// the publisher is marked unavailable first on loss, any old presenter is always
        /// unsubscribed before a new one is subscribed, and availability is published only after
        /// activation.
        /// </summary>
        private void OnInterestChanged(bool state, string interfaceName, int entryId)
        {
            Sync(() =>
            {
                log.Debug("Удовлетворенность сервиса изменена на [" + state + "]");

                if (!state)
                    this.BusPublisher.Available = false;

                // Running deactivation even when state is true prevents a double subscription if
                // the dependency is reported satisfied twice in a row.
                DeactivateFacetAdapter();

                if (state)
                    ActivateFacetAdapter(entryId);

                this.BusPublisher.Available = state;
            });
        }

        private void ActivateFacetAdapter(int entryId)
        {
            log.Info("Получаем сервис");
            // GetService can return null here. The else branch only logs, so service stays null
            // and the click handlers then do nothing.
            service = GetService<IBrisaroPresenter>(entryId);

            if (service != null)
            {
                log.Debug("Подпись на события IBrisaroPresenter начата");

                // The handlers are attached before Activate is called, so events raised during
                // activation are already received.
                service.OnActivated += service_OnActivated;
                service.OnDeactivated += service_OnDeactivated;
                service.ShowOperationInProgress += service_ShowOperationInProgress;
                service.HideScreen += service_HideScreen;
                service.ShowCardOperationError += service_ShowCardOperationError;
                service.ShowInfoMessage += service_ShowInfoMessage;
                service.ShowTerminalInfoMessage += service_ShowTerminalInfoMessage;
                service.ShowInsertCard += service_ShowInsertCard;
                service.ShowEnterPaymentSum += service_ShowEnterPaymentSum;
                service.ShowCardOperationSuccess += service_ShowCardOperationSuccess;
                service.ShowAdjustingTerminalInfoMessage += service_ShowAdjustingTerminalInfoMessage;
                log.Debug("Подпись на события IBrisaroPresenter завершена");

                log.Debug("Try activate Service");
                var presenter = service;
                // The local copy keeps the background Activate call on this presenter even if
                // service is replaced or cleared before it runs.
                AsyncRunner.Run(() => presenter.Activate());

                LogSystemAction("Сервис доступен");
            }
            else
            {
                log.Warn("Не удалось получить сервис IBrisaroPresenter");
            }
        }

          private void service_ShowAdjustingTerminalInfoMessage(string message)
          {
              Sync(()=> 
              {
                  log.DebugFormat("Входное воздействие {0}, message: {1}", MethodInfo.GetCurrentMethod().Name, message);

                  
                  // The label is looked up on every call and only written if found. A missing
                  // label still leaves the screen switch in place.
                  var lblInfoMessage = Widgets[(int)Screens.ShowAdjustTerminalInfoMessage].GetChildWidget("tbAdjustingTerminalInfoMessage") as ITextDisplay;
                  
                  if (lblInfoMessage.IsNotNull())
                      lblInfoMessage.Text = message;

                  SetScreen(Screens.ShowAdjustTerminalInfoMessage);
                  
              });
              
          }
        /// <summary>
        /// The screen is hidden first and then the background, which is the reverse of the order
        /// used on activation.
        /// </summary>
        private void service_OnDeactivated()
        {
            log.DebugFormat("Входное воздействие {0}", MethodInfo.GetCurrentMethod().Name);
            SetScreen(Screens.None);
            SetBackgroundVisibilityTo(false);
        }

        private void service_OnActivated()
        {
            log.DebugFormat("Входное воздействие {0}", MethodInfo.GetCurrentMethod().Name);
            SetBackgroundVisibilityTo(true);
        }

        private void service_ShowTerminalInfoMessage(string message)
        {
            Sync(()=> 
            {
                log.DebugFormat("Входное воздействие {0}, message: {1}", MethodInfo.GetCurrentMethod().Name,message);
                var lblInfoMessage = Widgets[(int)Screens.ShowTerminalInfoMessage].GetChildWidget("tbTerminalInfoMessage") as ITextDisplay;
                if (lblInfoMessage.IsNotNull())
                    lblInfoMessage.Text = message;

                SetScreen(Screens.ShowTerminalInfoMessage);
            });
            
        }

        /// <summary>
        /// Success only produces a log entry; the current screen stays as it was.
        /// </summary>
        private void service_ShowCardOperationSuccess()
        {
            log.Debug("Входное воздействие " + MethodInfo.GetCurrentMethod().Name);
        }

        private void service_ShowEnterPaymentSum()
        {
            Sync(()=>
                     {
                         log.Debug("Входное воздействие " + MethodInfo.GetCurrentMethod().Name);
                         // Clearing the field before showing the screen keeps a sum typed earlier
                         // from being carried into a new payment.
                         nbPaymentSum.Text = string.Empty;
                         SetScreen(Screens.EnterPaymentSum);
                     });
        }

        private void service_ShowInsertCard()
        {
            log.Debug("Входное воздействие " + MethodInfo.GetCurrentMethod().Name);
            SetScreen(Screens.InsertCard);
        }

        private void service_ShowInfoMessage(string message)
        {
            Sync(() =>
                     {
                         log.Debug("Входное воздействие " + MethodInfo.GetCurrentMethod().Name);
                         var lblInfoMessage =Widgets[(int)Screens.ShowInfoMessage].GetChildWidget("tbInfoMessage") as ITextDisplay;
                         if (lblInfoMessage.IsNotNull())
                             lblInfoMessage.Text = message;

                         SetScreen(Screens.ShowInfoMessage);
                     });
        }

        private void service_ShowCardOperationError()
        {
            log.Debug("Входное воздействие " + MethodInfo.GetCurrentMethod().Name);
            SetScreen(Screens.CardOperationError);
        }

        private void service_HideScreen()
        {
            log.Debug("Входное воздействие " + MethodInfo.GetCurrentMethod().Name);
            SetScreen(Screens.None);
        }

        private void service_ShowOperationInProgress()
        {
            log.Debug("Входное воздействие " + MethodInfo.GetCurrentMethod().Name);
            SetScreen(Screens.OperationInProgress);
        }

        /// <summary>
        /// The field is cleared before anything else, so clicks and handlers that read service from
        /// now on see null. With no previous presenter the method returns without touching the
        /// screens.
        /// </summary>
        private void DeactivateFacetAdapter()
        {
            var presenter = service;
            service = null;

            if (presenter == null)
                return;

            SetBackgroundVisibilityTo(false);
            SetScreen(Screens.None);
            LogSystemAction("Сервис более недоступен");
            try
            {
                log.Debug("Отпись от событий IBrisaroPresenter начата");
                if (presenter != null)
                {
                    presenter.OnActivated -= service_OnActivated;
                    presenter.OnDeactivated -= service_OnDeactivated;
                    presenter.ShowOperationInProgress -= service_ShowOperationInProgress;
                    presenter.HideScreen -= service_HideScreen;
                    presenter.ShowCardOperationError -= service_ShowCardOperationError;
                    presenter.ShowInfoMessage -= service_ShowInfoMessage;
                    presenter.ShowTerminalInfoMessage -= service_ShowTerminalInfoMessage;
                    presenter.ShowInsertCard -= service_ShowInsertCard;
                    presenter.ShowEnterPaymentSum -= service_ShowEnterPaymentSum;
                    presenter.ShowCardOperationSuccess -= service_ShowCardOperationSuccess;
                    presenter.ShowAdjustingTerminalInfoMessage -= service_ShowAdjustingTerminalInfoMessage;
                }
                log.Debug("Отпись от событий IBrisaroPresenter завершена");
            }
            catch (Exception ex)
            {
                log.Error("Во время отписи от событий IBrisaroPresenter произошла ошибка", ex);
            }
        }

        private void LogSystemAction(string message)
        {
            ActionLogger.Log(new ActionLogging.SystemAction(LoggingSourceName, message));
        }

        private void LogScreenAction(string screenName,bool state)
        {
            ActionLogger.Log(new ActionLogging.ScreenAction(LoggingSourceName, screenName, state));
        }

        /// <summary>
        /// Every screen switch in this class goes through this overload with level 6, while the
        /// background is shown at level 5.
        /// </summary>
        private void SetScreen(Screens screen)
        {
            SetScreen(screen,6);
        }

        private void SetScreen(Screens screen, int level)
        {
            Sync(() =>
                     {
                         // The widget current before the switch is logged as hidden and the one
                         // current afterwards as shown. Switching to None logs only the hide, if
                         // CurrentWidget is null after the switch.
                         if (CurrentWidget != null)
                             LogScreenAction(CurrentWidget.Name, false);

                         ShowScreen((int) screen, level);

                         if (CurrentWidget != null)
                             LogScreenAction(CurrentWidget.Name, true);
                     });
        }

        private void SetBackgroundVisibilityTo(bool state)
        {
            log.DebugFormat("Входное воздействие {0}< state {1}", MethodInfo.GetCurrentMethod().Name, state);
            Sync(() =>
                    {
                        // The background is Widgets[0]. It is shown or hidden separately from
                        // SetScreen, so it can stay visible while the screens on top of it change.
                        var background = Widgets[(int)Screens.Background];

                        if (state)
                        {
                            RootFrame.ShowWidget(background, 5);

                        }
                        else
                        {
                            RootFrame.HideWidget(background);
                        }

                     });

        }

        /// <summary>
        /// The explicit IAdapter members pass through to the base class implementations of the same
        /// names.
        /// </summary>
        void IAdapter.Start()
        {
            base.Start();
        }

        object IAdapter.HandlerObject
        {
            get { return HandlerObject; }
        }

        IWidget[] IAdapter.Widgets
        {
            get { return Widgets; }
        }

    }
}
