/*
 * Prints the payment receipt and maps the printer's outcome to machine events. A successful print
 * or an unavailable printer both cast Idle, and a printing error casts ControllerDisable. OnEnter
 * only sends the receipt request; the result arrives through the printer events.
 */
using System.Reflection;
using LoggingFoundation;
using DaltaFen.Foundation.StateMachine;
using DaltaFen.ObveFen.Core.Controller.Automaton.Events;

namespace DaltaFen.ObveFen.Core.Controller.Automaton.States
{
    public class PrintReceiptState : IState
    {
        private readonly AsyncStateMachine stateMachine;
        private readonly ControllerSharedData sharedData;
        private readonly IPrinterController printerController;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public PrintReceiptState(AsyncStateMachine stateMachine, ControllerSharedData sharedData, IPrinterController printerController)
        {
            this.stateMachine = stateMachine;
            this.sharedData = sharedData;
            this.printerController = printerController;

            // These handlers are attached once, in the constructor, and are never removed, so they
            // run whenever the printer raises these events for the life of this object.
            this.printerController.ReceiptPrinted += PrinterControllerReceiptPrinted;
            this.printerController.PrintingError += PrinterControllerPrintingError;
            this.printerController.PrintingNotAvailable += PrinterControllerPrintingNotAvailable;
        }

        private void PrinterControllerPrintingNotAvailable()
        {
            stateMachine.CastEvent(MoneyCollectorControllerEvents.Idle);
        }

        /// <summary>
        /// A printing error disables the controller, whereas an unavailable printer only returns it
        /// to Idle.
        /// </summary>
        private void PrinterControllerPrintingError()
        {
            stateMachine.CastEvent(MoneyCollectorControllerEvents.ControllerDisable);
        }

        private void PrinterControllerReceiptPrinted()
        {
            stateMachine.CastEvent(MoneyCollectorControllerEvents.Idle);
        }


        #region IState Members

        public void OnEnter()
        {
            log.Debug("Send PrintReceipt to printer controller");

            // Prints from the TransactionInfo left in the shared data by the payment states.
            printerController.PrintReceipt(sharedData.TransactionInfo);
        }

        public void OnExit()
        {
        }

        #endregion
    }
}
