// Stands in for a fiscal printer service (a device): published on the bus through the project's own
// Publisher as DaltaFen.FiscalPrinter; PrintReceipt writes the receipt text to a file and to its output.
// Usage: mono FiscalPrinter.exe <receipt file>. FISCAL_PRINTER_FAIL=1 makes every print end in OnError.
using System;
using System.IO;
using System.Threading;
using DaltaFen.Foundation.Common;
using DaltaFen.Foundation.FiscalPrinterInterface;
using DaltaFen.Foundation.ServiceInterface;
using DaltaFen.ServiceBroker;

namespace FiscalPrinter
{
    public class FiscalPrinter : IFiscalPrinter
    {
        private readonly string receiptFile;
        private readonly bool fail = Environment.GetEnvironmentVariable("FISCAL_PRINTER_FAIL") == "1";
        private int lastDocumentNumber;

        public FiscalPrinter(string receiptFile)
        {
            this.receiptFile = receiptFile;
        }

        public static void Main(string[] args)
        {
            var entry = new ServiceEntry<IFiscalPrinter>();
            entry.AddInterface<IFiscalPrinter>();
            entry.IsAvailable = true;
            var publisher = new Publisher();
            publisher.Publish(new FiscalPrinter(args.Length > 0 ? args[0] : "receipts.txt"), entry);
            publisher.RunIterations();
            Console.WriteLine("FiscalPrinter ready");
            Thread.Sleep(Timeout.Infinite);
        }

        public SessionIdentifier PrintReceipt(string xmlReceipt, bool isInteractive)
        {
            var id = new SessionIdentifier("Receipt", Interlocked.Increment(ref lastDocumentNumber));
            lock (this)
            {
                File.AppendAllText(receiptFile, "RECEIPT " + id.Id + Environment.NewLine + xmlReceipt + Environment.NewLine);
                Console.WriteLine("RECEIPT " + id.Id + " " + xmlReceipt);
            }
            ThreadPool.QueueUserWorkItem(_ =>
            {
                Thread.Sleep(200);
                if (fail)
                    OnError(new ErrorDescription(1, "Paper out"));
                else
                    OnReceiptPrinted(id);
            });
            return id;
        }

        public SessionIdentifier PrintCheck(string xmlCheck, bool isInteractive)
        {
            return PrintReceipt(xmlCheck, isInteractive);
        }

        public string GetSerialNumber() { return "0000001"; }

        public int GetLastDocumentNumber() { return lastDocumentNumber; }

        public int GetCashOnHand() { return 0; }

        public ShiftInfo GetShiftInfo() { return new ShiftInfo { Number = 1, IsOpened = true }; }

        public void OpenShift(OperationIdentifier operationId) { }

        public void CloseShift(OperationIdentifier operationId) { }

        public void PrintReports() { }

        public void PrintXReport() { }

        public void PrintZReport() { }

        public void TestPrint() { }

        public void Activate() { OnActivated(); }

        public void Deactivate() { OnDeactivated(); }

        public Property[] GetProperties() { return new Property[0]; }

        public Property GetProperty(string name) { return null; }

        public event OperationExecutionResultHandler OperationExecuted = delegate { };
        public event CheckPrintErrorDelegate OnCheckPrintError = delegate { };
        public event CheckPrintedDelegate OnCheckPrinted = delegate { };
        public event ReceiptPrintedDelegate OnReceiptPrinted = delegate { };
        public event ShiftOpenedDelegate OnShiftOpened = delegate { };
        public event ShiftClosedDelegate OnShiftClosed = delegate { };
        public event VoidHandler OnZReportPrinted = delegate { };
        public event VoidHandler OnZReportsFromBufferPrinted = delegate { };
        public event VoidHandler OnActivated = delegate { };
        public event VoidHandler OnDeactivated = delegate { };
        public event ErrorHandler OnError = delegate { };
        public event PropertiesChangedHandler OnPropertiesChanged = delegate { };
    }
}
