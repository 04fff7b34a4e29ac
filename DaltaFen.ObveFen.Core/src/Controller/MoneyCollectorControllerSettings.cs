using System;

namespace DaltaFen.ObveFen.Core.Controller
{
    /// <summary>
    /// Настройки контроллера
    /// </summary>
    public class MoneyCollectorControllerSettings
    {
        private static readonly int DefaultWaitResendAdjustmentTimeout;

        static MoneyCollectorControllerSettings()
        {
            DefaultWaitResendAdjustmentTimeout = 15000;
        }

        public MoneyCollectorControllerSettings()
        {
            ShowMessageTimeout = 30000;
            RepeatReviseTimeout = 30000;
            WaitResendAdjustmentTimeout = DefaultWaitResendAdjustmentTimeout;
            UseAuthorize = false;
            PurchaseByAuthorize = false;
            ReviseCheckPath = ".";
            ConnectionSettings = new ServerConnectionSettings
                                     {PaymentServerPort = 62501};
            SessionManagerStorageFileName = "sessionStorage.db";
        }

        /// <summary>
        /// Таймаут сообщения
        /// </summary>
        public int ShowMessageTimeout { get; set; }

        /// <summary>
        /// Таймаут между повторным отправлением подтвержения результатов.
        /// </summary>
        public int WaitResendAdjustmentTimeout { get; set; }

        /// <summary>
        /// Отправлять перед платежом авторизацию? TerminalManager.dll!
        /// </summary>
        public bool UseAuthorize { get; set; }

        /// <summary>
        /// Необходимо ли отправлять авторизацию перед покупкой. NSRD!
        /// </summary>
        public bool PurchaseByAuthorize { get; set; }

        /// <summary>
        /// Номер влдальца терминала
        /// </summary>
        public int TerminalNumber { get; set; }

        /// <summary>
        /// Устанавливает имя файла, в котором хранится сессия с ВП.
        /// </summary>
        public string SessionManagerStorageFileName { get; set; }

        public DateTime ReviseTime { get; set; }

        /// <summary>
        /// Настройки подключения
        /// </summary>
        public ServerConnectionSettings ConnectionSettings { get; set; }

        public int RepeatReviseTimeout { get; set;}

        public string ReviseCheckPath { get; set; }
    }
}
