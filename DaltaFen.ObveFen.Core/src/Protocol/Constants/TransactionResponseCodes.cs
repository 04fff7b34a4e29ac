namespace DaltaFen.ObveFen.Core.Protocol.Constants
{
    public class TransactionResponseCodes
    {
        /// <summary>
        /// Транзакция прошла
        /// </summary>
        public static readonly string Accepted = "00";

        /// <summary>
        /// Транзакция отвергнута эмитентом
        /// </summary>
        public static readonly string Rejected = "TO";

        /// <summary>
        /// Тайм-аут авторизации
        /// </summary>
        public static readonly string Timeout = "TT";

        /// <summary>
        /// Недостаточно тегов в операции Продажа/Возврат/Отмена
        /// </summary>
        public static readonly string NotEnoughTagsInRequest = "FE";

        /// <summary>
        /// Не существует транзакции с таким номером чека
        /// </summary>
        public static readonly string InvalidReceiptNumber = "B4";
    }
}
