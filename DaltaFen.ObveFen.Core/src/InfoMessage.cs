using System.Collections.Generic;
using DaltaFen.ObveFen.Core.Protocol.Tags;

namespace DaltaFen.ObveFen.Core
{
    /// <summary>
    /// Ответ на команду совершения операции.
    /// </summary>
    public class InfoMessage
    {
        /// <summary>
        /// Результат выполнения транзакции - TransactionResult
        /// </summary>
        public TransactionResult Result { get; set; }

        /// <summary>
        /// Номер операции в ПО ПВХ (целое число, 1-999999)
        /// </summary>
        public int EcrNumber { get; set; }

        /// <summary>
        /// Ссылка на транзакцию
        /// </summary>
        public long Ern { get; set; }

        /// <summary>
        /// Код результата проведения транзакции
        /// </summary>
        public long ServerStatusId { get; set; }

        /// <summary>
        /// Причина невозможности выполнения транзакции
        /// </summary>
        public string ServerStatusIdMessage { get; set; }

        /// <summary>
        /// Список тегов ответа.
        /// </summary>
        public List<Tag> TagList { get; set; }
    }
}
