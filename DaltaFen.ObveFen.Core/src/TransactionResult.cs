namespace DaltaFen.ObveFen.Core {
    public enum TransactionResult {
        /// <summary>
        /// Транзакция выполнена.
        /// </summary>
        Accepted = 0,
        Success = Accepted,

        /// <summary>
        /// Транзакция отказана, на основании текущих установок приемник считает такую транзакцию запрещенной.
        /// </summary>
        Rejected = 1,

        /// <summary>
        /// Превышен таймаут выполнения. Транзакция дальше не выполняется, если в приемнике поддерживается оотмена транзакции, то он отменяет ее.
        /// </summary>
        Timeout = 2,

        UnexpectedResponse = 3,

        InvalidResponse = 4,
        
        InvalidRequest = 5,
        
        DataReceived = 6,

        TransactionError = 7,
    }
}
