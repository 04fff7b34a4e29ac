using DaltaFen.Foundation.Common;
using DaltaFen.ObveFen.Core.Protocol;
using DaltaFen.ObveFen.Core.Protocol.Constants;
using DaltaFen.ObveFen.Core.Protocol.PdsFormatter;
using DaltaFen.ObveFen.Core.Protocol.PdsFormatter.Commands;
using DaltaFen.ObveFen.Core.Protocol.PdsFormatter.PdsToXmlCheckConverter;

namespace DaltaFen.ObveFen.Core.Controller
{
    public class ControllerSharedData
    {
        public ControllerSharedData()
        {
            IsSendMessageTimeout = false;
            WasCanceled = false;
            KillZombi = false;
            InAdjusting = false;
            CurrentSrvFunction = SrvSubfunction.Empty;
        }

        // Полученные минимальное и максимальное значения для авторизации при приеме денег
        public Money MinSum { get; set; }
        public Money MaxSum { get; set; }

        // Сумма, полученная от пользователя (или иная, подлежащая авторизации после внесения)
        public Money AuthorizeSum { get; set; }

        // Таймаут при ожидании ответа от сервера
        public bool IsSendMessageTimeout { get; set; }

        // Информация о текущей транзакции
        public TransactionInfo TransactionInfo { get; set; }

        // Сумма для корректировки
        public Money AdjustmentAmount { get; set; }

        /// <summary>
        /// id сессии
        /// </summary>
        public int CurrentSessionId { get; set; }

        public bool PrinterAvailable { get; set; }
        /// <summary>
        /// Признак того, что транзакция была отменена
        /// </summary>
        public bool WasCanceled { get; set; }

        /// <summary>
        /// Признак того, что возникла необходимость любой ценой убить Perform.exe
        /// </summary>
        public bool KillZombi { get; set; }

        /// <summary>
        /// Текущая выполняемая терминалом сервисная функция
        /// </summary>
        public SrvSubfunction CurrentSrvFunction { get; set; }

        /// <summary>
        /// Выполняется ли корректировка
        /// </summary>
        public bool InAdjusting { get; set; }
    }
}
