/*
 * Drives one fiscal printer that arrives and leaves through a dependency storage, prints
 * card-payment receipts and two-part revise checks, and turns printer callbacks into events for
 * the screen layer. Attach and detach notifications subscribe or drop the printer's printed and
 * error callbacks. Each print call stores the returned session id in checkId, and the printed
 * callback acts only when the id matches. Revise checks are chained through the printFirst and
 * printSecond flags. Receipts raise ReceiptPrinted and, in interactive mode, start a screen
 * timeout. Callbacks, PrintReceipt and Proceed serialize on syncObj.
 */
using System;
using System.Configuration;
using System.Reflection;
using LoggingFoundation;
using DaltaFen.Foundation.Common;
using DaltaFen.Foundation.Common.Infrastructure;
using DaltaFen.Foundation.FiscalPrinterInterface;
using DaltaFen.Foundation.ServiceInterface;
using DaltaFen.ObveFen.Core.Controller;

namespace DaltaFen.ObveFen.Core
{
    public class FiscalPrinterController : IPrinterController
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// DefaultTimeout is a string so it can replace a missing AppSettings value before
        /// int.Parse runs.
        /// </summary>
        public static readonly string ScreenTimeoutKeyName = "CheckPrintedScreenTimeout";
        public static readonly string DefaultTimeout = "30000";

        private readonly IDependencyStorage dependencyStorage;
        /// <summary>
        /// Holds at most one printer: it is set by OnDependencyChanged and cleared by
        /// OnDependencyRemoved.
        /// </summary>
        private IFiscalPrinter printer;
        /// <summary>
        /// Session id of the check whose printed callback is awaited, or null when none is
        /// outstanding.
        /// </summary>
        private SessionIdentifier checkId;
        private readonly object syncObj = new object();
        /// <summary>
        /// Set only by PrintReceipt and never reset here, so after the first receipt every later
        /// outcome shows a screen instead of proceeding at once.
        /// </summary>
        private bool isInteractive;
        /// <summary>
        /// True from the start of PrintReceipt until the receipt is printed or fails;
        /// OnPrinterError uses it to decide whether any work is in progress.
        /// </summary>
        private bool isActive;
        /// <summary>
        /// Both helpers end in Proceed; only the check-printed helper gets the configured timeout.
        /// </summary>
        private readonly ScreenTimeoutHelper printerErrorHelper;
        private readonly ScreenTimeoutHelper checkPrintedHelper;
        /// <summary>
        /// Printed instead of a terminal receipt when the payment failed or the transaction carries
        /// no Pds receipts.
        /// </summary>
        private string cancelPayTemplate = "<check>" +
            "<line>==========================================</line>" +
            "<line>Оплата картой</line>" +
            "<line>не может быть произведена</line>" +
            "<line>по техническим причинам</line>" +
            "</check>";
        /// <summary>
        /// Mark a revise check in flight; OnCheckPrinted tells revise prints from receipt prints by
        /// these flags.
        /// </summary>
        private bool printFirst;
        private bool printSecond;
        /// <summary>
        /// Revise check markup already wrapped in a check element, kept for the chained second
        /// print.
        /// </summary>
        private string firstCheck;
        private string secondCheck;

        /// <summary>
        /// Each event starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public event Action PrintingError = () => { };
        public event Action ReceiptPrinted = () => { };
        public event Action PrintingNotAvailable = () => { };
        public event Action ShowCheckPrinted = () => { };
        public event Action ShowPrinterError = () => { };
        public event Action<bool> PrinterAvailabilityChanged = s => { };
        public event Action ReviseCheckPrinted = () => { };

        public FiscalPrinterController(IDependencyStorage dependencyStorage)
        {
            this.dependencyStorage = dependencyStorage;
            this.dependencyStorage.DependencyRemoved += OnDependencyRemoved;
            this.dependencyStorage.DependencyChanged += OnDependencyChanged;
            printerErrorHelper = new ScreenTimeoutHelper(Proceed);
            // Reads the configuration here, so a non-integer timeout value makes construction
            // throw.
            checkPrintedHelper = new ScreenTimeoutHelper(Proceed, ReadTimeoutCheckPtinted());
        }

        private void OnDependencyChanged(Type type)
        {
            lock (syncObj)
            {
                // Notifications about other dependency types are ignored.
                if (typeof(IFiscalPrinter) != type)
                {
                    return;
                }
                // A second printer first fails any work in progress and then throws, so the first
                // printer stays in place.
                if (printer != null)
                {
                    OnPrinterError();
                    throw new ApplicationException("Incorrect system configuration more then one ptinter is available");
                }
                printer = dependencyStorage.GetDependency<IFiscalPrinter>();
                printer.OnReceiptPrinted += OnCheckPrinted;
                printer.OnError += OnPrinterError;
                PrinterAvailabilityChanged(true);
            }
        }

        private void OnPrinterError(ErrorDescription error)
        {
            lock (syncObj)
            {
                log.ErrorFormat("От принтера получено сообщение об ошибке: [{0}, {1}]", error.id, error.message);
                OnPrinterError();
            }
        }

        private void OnPrinterError()
        {
            // With no receipt or revise check in progress, nothing is raised, so repeated errors
            // after the first are silent.
            if (!isActive && !printFirst && !printSecond)
            {
                return;
            }
            isActive = false;
            printFirst = false;
            printSecond = false;
            // Stops any pending check-printed timeout before the error is reported.
            checkPrintedHelper.OnExit();
            PrintingError();
            if (isInteractive)
            {
                printerErrorHelper.OnEnter();
                ShowPrinterError();
            }
            else
            {
                Proceed();
            }
            // Raised on both the interactive and non-interactive paths.
            PrinterAvailabilityChanged(false);
        }

        private void OnCheckPrinted(SessionIdentifier printedCheckId)
        {
            lock (syncObj)
            {
                // Callbacks for stale or unexpected ids are logged and dropped.
                if (checkId == null || checkId != printedCheckId)
                {
                    log.DebugFormat("От принтера получено сообщение об успешной печати [{0}] ожидается [{1}]", printedCheckId, checkId);
                    return;
                }
                // Cleared first so a repeated callback for the same id is ignored.
                checkId = null;

                if (printFirst || printSecond)
                {
                    // Example: when the first revise check prints (printFirst true, printSecond
                    // false) and secondCheck is non-empty, the second check is sent. When the
                    // second check prints, or when there is no second check, both flags clear and
                    // ReviseCheckPrinted fires.
                    if (!printSecond && secondCheck.IsNotNullNorEmpty())
                    {
                        PrintSecondCheck();
                    }
                    else
                    {
                        printFirst = false;
                        printSecond = false;
                        ReviseCheckPrinted();
                    }
                    return;
                }
                // Receipt path: in interactive mode the check-printed screen stays until its
                // timeout calls Proceed.
                ReceiptPrinted();
                isActive = false;
                if (isInteractive)
                {
                    checkPrintedHelper.OnEnter();
                    ShowCheckPrinted();
                }
                else
                {
                    Proceed();
                }
            }

        }

        private void OnDependencyRemoved(Type type)
        {
            lock (syncObj)
            {
                if (typeof(IFiscalPrinter) != type)
                {
                    return;
                }
                if (printer == null)
                {
                    return;
                }

                printer.OnCheckPrinted -= OnCheckPrinted;
                printer.OnReceiptPrinted -= OnCheckPrinted;
                printer.OnError -= OnPrinterError;
                printer = null;
                // While a receipt is in progress, the availability change is raised inside
                // OnPrinterError instead.
                if (!isActive)
                {
                    PrinterAvailabilityChanged(false);
                }
                // Fails any receipt or revise check in progress, since its printed callback can no
                // longer arrive.
                OnPrinterError();
            }
        }


        public void PrintReceipt(TransactionInfo info)
        {
            log.Debug("Получено входное воздействие Print");
            lock (syncObj)
            {
                // Both flags are set before the printer is used. If no printer is attached, the
                // resulting exception is caught below and routed to the error path.
                isActive = true;
                isInteractive = true;
                try
                {
                    // If either Pds receipt is missing, the cancel template is printed. checkId is
                    // still stored, so its printed callback later raises ReceiptPrinted.
                    if (info.ReceiptPdsFirst == null || info.ReceiptPdsSecond == null)
                    {
                        checkId = printer.PrintReceipt(cancelPayTemplate, false);
                        log.Debug("В TransactionInfo не содержится ни одного Pds-чека.");
                        PrintingNotAvailable();
                        return;
                    }

                    log.DebugFormat("FirstPdsCheck: {0}, SecondPdsCheck: {1}", info.ReceiptPdsFirst, info.ReceiptPdsSecond);
                    // When both receipts are empty, a failed transaction gets the cancel template.
                    // A successful one without a receipt is treated as a print error.
                    if (info.ReceiptPdsFirst.Length == 0 && info.ReceiptPdsSecond.Length == 0)
                    {
                        if (info.Result != TransactionResult.Success)
                        {
                            log.Debug("Print cancelled pay check");
                            checkId = printer.PrintReceipt(cancelPayTemplate, false);
                            PrintingNotAvailable();
                            return;
                        }
                        log.Error("В ответе терминала не содержится чек об выполнении операции");
                        OnPrinterError(new ErrorDescription(-1, "Ошибка печати чека"));
                        return;
                    }

                    // Only one receipt is printed: the second whenever it is non-empty. For
                    // example, first "A" and second "" prints <check>A</check>.
                    if (info.ReceiptPdsSecond.Length != 0)
                    {
                        var receipt = string.Format("<check>{0}</check>", info.ReceiptPdsSecond);
                        log.Info("Printing second receipt");
                        checkId = printer.PrintReceipt(receipt, false);
                    }
                    else
                    {
                        var receipt = string.Format("<check>{0}</check>", info.ReceiptPdsFirst);
                        log.Info("Printing first receipt");
                        checkId = printer.PrintReceipt(receipt, false);
                    }
                }
                catch (Exception e)
                {
                    log.Error("Ошибка печати чека", e);
                    OnPrinterError(new ErrorDescription(-1, "Ошибка печати чека"));
                }
            }
        }

        /// <summary>
        /// Runs without syncObj. An exception from either print method reaches the caller, and a
        /// failed print leaves its flag set.
        /// </summary>
        public void PrintReviseCheck(SrvSubfunctionInfo info)
        {
            log.Debug("Try print check:");
            log.Debug($"info.Receipt: {info.Receipt}");
            log.Debug($"info.ReceiptPdsFirst: {info.ReceiptPdsFirst}");
            log.Debug($"info.ReceiptPdsSecond: {info.ReceiptPdsSecond}");
            log.Debug($"info.ReceiptPdsSecond: {info.ReceiptPdsSecond}");
            firstCheck = string.Empty;
            secondCheck = string.Empty;
            // The first check is skipped while a first revise print is still marked in flight.
            if (info.ReceiptPdsFirst.IsNotNullNorEmpty() && !printFirst)
            {
                firstCheck = string.Format("<check>{0}</check>", info.ReceiptPdsFirst);
            }
            log.Debug($"firstCheck: {firstCheck}");
            if (info.ReceiptPdsSecond.IsNotNullNorEmpty())
            {
                secondCheck = string.Format("<check>{0}</check>", info.ReceiptPdsSecond);
            }
            log.Debug($"secondCheck: {secondCheck}");
            // When both checks exist, only the first is printed here; the second follows from
            // OnCheckPrinted through secondCheck.
            if (firstCheck.IsNotNullNorEmpty())
            {
                PrintFirstCheck();
            }
            else if (secondCheck.IsNotNullNorEmpty())
            {
                PrintSecondCheck();
            }
            else
            {
                log.Debug("Check is Empty");
                ReviseCheckPrinted();
            }
        }

        private void PrintFirstCheck()
        {
            try
            {
                // The flag is set before printing so the printed callback follows the revise path.
                printFirst = true;
                log.Info("Printing first revise check");
                checkId = printer.PrintReceipt(firstCheck, false);
            }
            catch (Exception e)
            {
                log.Error("Ошибка печати первого чека сверки", e);
                throw;
            }
        }

        private void PrintSecondCheck()
        {
            try
            {
                printSecond = true;
                log.Info("Printing second revise check");
                checkId = printer.PrintReceipt(secondCheck, false);
            }
            catch (Exception e)
            {
                log.Error("Ошибка печати второго чека сверки", e);
                throw;
            }
        }

        /// <summary>
        /// A missing key falls back to DefaultTimeout. A value that does not parse becomes an
        /// ApplicationException naming the key.
        /// </summary>
        private int ReadTimeoutCheckPtinted()
        {
            try
            {
                return int.Parse(ConfigurationManager.AppSettings[ScreenTimeoutKeyName] ?? DefaultTimeout);
            }
            catch (Exception e)
            {
                throw new ApplicationException("Could not read screen timeout from config Key = " + ScreenTimeoutKeyName, e);
            }
        }


        /// <summary>
        /// Callback of both timeout helpers; it ends both screens under the lock.
        /// </summary>
        private void Proceed()
        {
            lock (syncObj)
            {
                checkPrintedHelper.OnExit();
                printerErrorHelper.OnExit();
            }
        }
    }
}
