using System;
using DaltaFen.Foundation.Common.Storage;


namespace DaltaFen.ObveFen.Core.Storage
{
    public interface ISessionManager
    {
        /// <summary>
        /// Начать новую сессию.
        /// </summary>
        int OpenSession();

        /// <summary>
        /// Получить номер текущей сессии
        /// </summary>
        int GetCurrentSessionId();

        /// <summary>
        /// Получить информацию о зададнной сессии.
        /// </summary>
        Session GetSession(int sessionId);

        /// <summary>
        /// Получить информацию о текущей сессии.
        /// </summary>
        Session GetCurrentSession();
        /// <summary>
        /// Получить информацию о текущей сессии.
        /// </summary>
        Session CurrentSession { get; }

        void AddTransactionInfo(TransactionInfo info);

        /// <summary>
        /// Закрыть сессию.
        /// </summary>
        void EndSession();

        void UpdateSessionTransactionInfo(int id, TransactionInfo transactionInfo);

        void SetSessionAdjastment(int id);

        void UpdateSessionState(int id, SessionState state);

        DateTime GetLastReviseDate();
        void SetLastReviseDate(DateTime date);

        Session GetNextRequestedSession();
    }

    public enum SessionState
    {
        New = 0,
        Requested = 1,
        Accepted = 2,
        Rejected = 3,
        Cancelling = 4,
        Cancelled = 5,
        CancelRejected = 6,
        Returning = 7,
        Returned = 8,
        ReturnRejected = 9,
        Calculating = 10,
        Calculated = 11,
        CalculatingError = 12
    }

}
