namespace DaltaFen.ObveFen.Core.Controller {
    using System;

    /** Интерфейс для работы с контроллером принтера. */
    public interface IPrinterController {
        /** Отправить данные на печать. */
        void PrintReceipt(TransactionInfo info);

        void PrintReviseCheck(SrvSubfunctionInfo info);

        /** Событие возникновения ошибки при печати. */
        event Action PrintingError;

        /** Событие, которое возникает после успешной печати чека. */
        event Action ReceiptPrinted;

        /** Событие, сигнализирующее о том, что печать в данный момент не доступна.*/
        event Action PrintingNotAvailable;

        /** Событие о том, что настала пора распечатать чек. */
        event Action ShowCheckPrinted;

        /** Событие, о том что настала пора уведомить об ошибке печати. */
        event Action ShowPrinterError;

        /** Событие сигнализирует о том,что принтер готов (НЕ готов) к печати документов. */
        event Action<bool> PrinterAvailabilityChanged;

        /** Событие, сигнализирующее о том, что ревизионный чек был удачно распечатан. */
        event Action ReviseCheckPrinted;
    }
}
