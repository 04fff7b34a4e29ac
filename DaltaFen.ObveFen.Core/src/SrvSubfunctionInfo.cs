using System;
using System.Xml.Serialization;

using DaltaFen.ObveFen.Core.Protocol.Constants;

namespace DaltaFen.ObveFen.Core
{
    /// <summary>
    /// Информация о результате выполнения сервисной команды
    /// </summary>
    [Serializable]
    public class SrvSubfunctionInfo
    {
        /// <summary>
        /// Функция сервисной операции
        /// </summary>
        [XmlElement]
        public SrvSubfunction Subfunction { get; set; }

        /// <summary>
        /// Результат транзакции
        /// </summary>
        [XmlElement]
        public TransactionResult Result { get; set; }

        /// <summary>
        /// Номер операции в ПО ПВХ (целое число, 1-999999)
        /// </summary>
        [XmlElement]
        public Int32 EcrNumber { get; set; }

        /// <summary>
        /// Ссылка на транзакцию
        /// </summary>
        [XmlElement]
        public Int64 Ern { get; set; }
        
        /// <summary>
        /// Код результата проведения транзакции
        /// </summary>
        [XmlElement]
        public string MessageId { get; set; }

        /// <summary>
        /// Регистрационный номер платежного терминала
        /// </summary>
        [XmlElement]
        public string Receipt { get; set; }

        /// <summary>
        /// Регистрационный номер платежного терминала для ПДС
        /// </summary>
        [XmlElement]
        public string ReceiptPdsFirst { get; set; }

        /// <summary>
        /// Регистрационный номер платежного терминала для ПДС
        /// </summary>
        [XmlElement]
        public string ReceiptPdsSecond { get; set; }

        /// <summary>
        /// Идентификатор экземпляра надпрограммной части подсистемы эквайринга.
        /// </summary>
        [XmlElement]
        public string TerminalId { get; set; }

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public SrvSubfunctionInfo()
        {
         Subfunction = SrvSubfunction.Empty;
         Result = TransactionResult.UnexpectedResponse;
         EcrNumber = -1;
         Ern = -1;
         MessageId = String.Empty;
         Receipt = String.Empty;
         ReceiptPdsFirst = String.Empty;
         ReceiptPdsSecond = String.Empty;
         TerminalId = "Undefined";
        }

    }
}
