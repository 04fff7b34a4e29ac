namespace DaltaFen.Foundation.FiscalPrinterInterface
{
    public static class PrinterProperties
    {
        /// <summary>
        /// Количество печатаемых чеков.
        /// Значение типа System.Int32
        /// </summary>
        public static readonly string ChecksPrintedPropertyName = "ChecksPrinted";

        /// <summary>
        /// Наличные в кассе.
        /// Значение типа System.Int64
        /// </summary>
        public static readonly string CashIncomePropertyName = "CashIncome";

        /// <summary>
        /// Значение ФД.
        /// Значение типа System.Int32
        /// </summary>
        public static readonly string MoneyCounterPropertyName = "MoneyCounter";

        /// <summary>
        /// Значение ФД.
        /// Значение типа System.Int64
        /// </summary>
        public static readonly string CumulativeSumPropertyName = "CumulativeSum";

        /// <summary>
        /// Номер последнего отчета.
        /// Значение типа System.Int32
        /// </summary>
        public static readonly string ReportNumberPropertyName = "ReportNumber";

        /// <summary>
        /// Состояние смены.
        /// Значение типа System.Int32. 1 = смена открыта, 2 = смена закрыта
        /// </summary>
        public static readonly string ShiftStatePropertyName = "ShiftOpened";

        /// <summary>
        /// Истекла ли смена (нужно ли ее закрыть).
        /// Значение типа System.Int32: 1 = нужно закрыть, 2 = не нужно
        /// </summary>
        public static readonly string ShiftElapsedPropertyName = "ShiftElapsed";

        /// <summary>
        /// Код состояния ошибки ФР.
        /// Значение типа System.UInt32
        /// </summary>
        public static readonly string ErrorCodePropertyName = "ErrorCode";

        /// <summary>
        /// Описание состояния ошибки ФР.
        /// Значение типа System.String
        /// </summary>
        public static readonly string ErrorMessagePropertyName = "ErrorMessage";

        /// <summary>
        /// Отсутствие бумаги в ФР — нет ли бумаги.
        /// Значение типа System.bool
        /// </summary>
        public static readonly string PaperAbsentPropertyName = "PaperAbsent";

        /// <summary>
        /// Заполнение буфера чековой ленты ФП — заполнен ли он.
        /// Значение типа System.bool
        /// </summary>
        public static readonly string ReportsBufferFullPropertyName = "ReportsBufferFull";

        /// <summary>
        /// Есть ли критическая ошибка — возможно, нужно перезагрузить ФР.
        /// Значение типа System.bool
        /// </summary>
        public static readonly string IsCriticalErrorPropertyName = "IsCriticalError";

        /// <summary>
        /// Версия прошивки ФР
        /// Значение типа System.String
        /// </summary>
        public static readonly string FirmwareVersion = "FirmwareVersion";

        /// <summary>
        /// Требуется нажатие кнопки на фискальном регистраторе
        /// при подключении
        /// </summary>
        public static readonly string ContinuePrintAwaiting = "ContinuePrintAwaiting";

        /// <summary>
        /// Устройство печати доступно или нет
        /// </summary>
        public static readonly string IsFrPrinterDeviceAvailable = "IsFrPrinterDeviceAvailable";
    }
}
