using DaltaFen.Foundation.Common;
using DaltaFen.Foundation.Common.Infrastructure.Dbus;
using DaltaFen.Foundation.ServiceInterface;

namespace DaltaFen.Foundation.FiscalPrinterInterface
{
	/// <summary>
	/// Interface to fiscal printer which enable all features
	/// </summary>
	[DaltaFenInterface(typeof(IFiscalPrinterTechincalInterface))]
	public interface IFiscalPrinterTechincalInterface : IService, IActivatable
	{
		/// <summary>
		/// Get last printed document number of hardware fiscal printer
		/// </summary>
		int GetLastDocumentNumber();
		
		/// <summary>
		/// Get serial number of hardware fiscal printer
		/// </summary>
		string GetSerialNumber();
		
		/// <summary>
		/// Get infomartion about current shift
		/// </summary>
		/// <returns>
		/// ShiftInfo instance
		/// </returns>
		ShiftInfo GetShiftInfo();
		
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
		/// Print the Z-report.
		/// </summary>
		/// <param name='operationId'>
		/// Operation identifier for awaiting result
		/// </param>
		void PrintZReport(OperationIdentifier operationId);
		
		/// <summary>
		/// Print the all reports.
		/// </summary>
		/// <param name='operationId'>
		/// Operation identifier for awaiting result
		/// </param>
		void PrintReportsFromBuffer(OperationIdentifier operationId);
		
		/// <summary>
		/// This happens when the operation is finished
		/// </summary>
		event OperationExecutionResultHandler OperationExecuted;
		
		ShiftCloseInfo[] GetClosedShiftsAfter(int shiftNumber);
	}

}
