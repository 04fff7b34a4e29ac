/*
 * Runs a money-collector service on a Windows Forms message loop inside a service bootstrapper.
 * Main sets up visual styles, builds a service context and hands RunApp to the bootstrapper, whose
 * return value becomes the process exit code. RunApp wires and starts the components through
 * Bootstrap, then blocks in the message loop; any exception is logged as fatal and rethrown.
 */
using System;
using System.Windows.Forms;
using LoggingFoundation;
using DaltaFen.Foundation.Common.Infrastructure;
using DaltaFen.Foundation.Common.Infrastructure.ApplicationBootstrapping;
using DaltaFen.ObveFen.Core;
using DaltaFen.ObveFen.Core.CardAcceptor;
using DaltaFen.ObveFen.Core.Controller;
using DaltaFen.ObveFen.Core.Storage;

namespace DaltaFen.ObveFen.Cli
{
    public class Program
    {
        private static int Main(string[] args)
        {
            
            Application.EnableVisualStyles();
            // This must run before any window is created, so it stays at the top of Main.
            Application.SetCompatibleTextRenderingDefault(false);

            var serviceContext = new DaltaFenServiceContext(ServiceToken.ForEntryAssembly());
            return DaltaFenServiceBootstrapper.Run(() =>
                                                                   {
                                                                       RunApp(serviceContext);
                                                                   }, serviceContext);
        }

        private static void RunApp(IDaltaFenServiceContext serviceContext)
        {
            try
            {
                Bootstrap(serviceContext);
                // With no main form, the loop keeps running until Application.Exit or ExitThread
                // is called; closing windows alone does not end it.
                Application.Run();
            }
            catch (Exception ex)
            {
                var logger = LogManager.GetLogger(typeof(Program));
                logger.Fatal("FATAL EXCEPTION", ex);
                // A bare throw keeps the original stack trace and lets the bootstrapper still see
                // the failure.
                throw;
            }
        }

        private static void Bootstrap(IDaltaFenServiceContext serviceContext)
        {
            // load setting
            var settingProvider = new SettingsManager(serviceContext);
            var controllerSettings = settingProvider.Load<MoneyCollectorControllerSettings>();

            // session storage
            var sessionManager = new SessionManager(controllerSettings.SessionManagerStorageFileName);
            var cardAcceptor = CardAcceptorControllerFactory.Create(controllerSettings);
            // The same presenter instance is passed to both the controller and the service, and
            // the same storage to the fiscal printer controller and the service.
            var presenter = new BrisaroPresenter();
            var storage = new DependencyStorage();
            var fiscalPrinterController = new FiscalPrinterController(storage);
            var moneyCollectorController = new MoneyCollectorController(cardAcceptor, controllerSettings, sessionManager, presenter, fiscalPrinterController,
                                                                        new FileSystem());
            var moneyCollectorService = new BrisaroMoneyCollector(moneyCollectorController, storage, presenter);
            // Start runs before Application.Run, so the service begins before the message loop is
            // pumping.
            moneyCollectorService.Start();
        }
    }
}
