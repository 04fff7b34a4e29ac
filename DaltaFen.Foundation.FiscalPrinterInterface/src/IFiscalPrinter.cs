using DaltaFen.Foundation.Common;
using DaltaFen.Foundation.Common.Infrastructure.Dbus;
using DaltaFen.Foundation.ServiceInterface;
using DaltaFen.Foundation.SuspendableServiceInterface;

namespace DaltaFen.Foundation.FiscalPrinterInterface
{
	/// <summary>
	/// handler signature, which is called when print one check
	/// if checkId == -1 - then print error for whole check printing operation
	/// </summary>
	public delegate void CheckPrintErrorDelegate(SessionIdentifier checkId, ErrorDescription error);

	/// <summary>
	/// handler signature, which is called when print good check
	/// </summary>
	public delegate void CheckPrintedDelegate(SessionIdentifier checkId);

	/// <summary>
	/// handler signature, which is called when print good receipt
	/// </summary>
	public delegate void ReceiptPrintedDelegate(SessionIdentifier receiptId);

	/// <summary>
	/// handler signature, which is called when shift is opened
	/// </summary>
	public delegate void ShiftOpenedDelegate(int shiftId, DateTimeWrapper time);
	
	/// <summary>
	/// handler signature, which is called when shift is closed
	/// </summary>
	public delegate void ShiftClosedDelegate(int shiftId, DateTimeWrapper time, uint sumInCent, bool isAutoClosed);

    [DaltaFenInterface(typeof(IFiscalPrinter))]
	public interface IFiscalPrinter : IService, IActivatable, ISuspendable
	{
		
		/// <summary>
		/// get serial number of hardware fiscal printer
		/// </summary>
		string GetSerialNumber();
		
		/// <summary>
		/// get last printed document number of hardware fiscal printer
		/// </summary>
		int GetLastDocumentNumber();
		
		/// <summary>
		/// Gets all cash on hand amount, available in hardware fiscal printer
		/// </summary>
		/// <returns>
		/// cash in rubles, multiplied by 100 
		/// (even for counters with RKIAPI_CurrencyExponent2 = 2)
		/// </returns>
		int GetCashOnHand();
		
		/// <summary>
		/// Get informational about current shift
		/// </summary>
		/// <returns>
		/// ShiftInfo object
		/// </returns>
		ShiftInfo GetShiftInfo();
		
		/// <summary>
		/// Print fiscal check.
		/// </summary>
		/// <param name='xmlCheck'>
		/// XML document, which describes printable fiscal check.
		/// </param>
		/// <param name='isInteractive'>
		/// Is operation interactive - whether it needs user responding.
		/// </param>
		/// <returns>
		/// The identifier of printed check.
		/// </returns>
		SessionIdentifier PrintCheck(string xmlCheck, bool isInteractive);
		
		/// <summary>
		/// Prints the receipt.
		/// </summary>
		/// <returns>
		/// The receipt.
		/// </returns>
		/// <param name='xmlReceipt'>
		/// Xml receipt.
		/// </param>
		SessionIdentifier PrintReceipt(string xmlReceipt, bool isInteractive);
		
		/// <summary>
		/// Open printer shift.
		/// </summary>
		/// <param name='operationId'>
		/// Operation identifier for awaiting result
		/// </param>
		void OpenShift(OperationIdentifier operationId);

		/// <summary>
		/// Close printer shift.
		/// </summary>
		/// <param name='operationId'>
		/// Operation identifier for awaiting result
		/// </param>
		void CloseShift(OperationIdentifier operationId);
		
		/// <summary>
		/// This happens when the operation is finished
		/// </summary>
		event OperationExecutionResultHandler OperationExecuted;

		/// <summary>
		/// Print all reports
		/// </summary>
		void PrintReports();
		
		/// <summary>
		/// Print x-report
		/// </summary>
		void PrintXReport();
		
		/// <summary>
		/// Print z-report
		/// </summary>
		void PrintZReport();
		
		/// <summary>
		/// Print test strings
		/// </summary>
		void TestPrint();
		
		event CheckPrintErrorDelegate OnCheckPrintError;
		event CheckPrintedDelegate OnCheckPrinted;
		event ReceiptPrintedDelegate OnReceiptPrinted;
		event ShiftOpenedDelegate OnShiftOpened;
		event ShiftClosedDelegate OnShiftClosed;

		event VoidHandler OnZReportPrinted;
		event VoidHandler OnZReportsFromBufferPrinted;
		void Deactivate();

	}
}
