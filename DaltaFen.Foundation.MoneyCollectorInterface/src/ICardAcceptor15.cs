using System;
using DaltaFen.Foundation.Common;
using DaltaFen.Foundation.Common.Infrastructure.Dbus;
using DaltaFen.Foundation.ServiceInterface;

namespace DaltaFen.Foundation.MoneyCollectorInterface
{
    /// <summary>
    /// Интерфейс приема средств на карточный счет (деньги от клиента)
    /// </summary>
    [DaltaFenInterface(typeof(ICardAcceptor15))]
    public interface ICardAcceptor15
    {
        /// <summary>
        /// Начать сессию приема средств на карточный счет.
        /// </summary>
        /// <param name="minSum">Минимальная сумма депозита или null.</param>
        /// <param name="maxSum">Максимальная сумма депозита или null.</param>
        /// <remarks>
        /// Минимальная и максимальная сумма депозита означают, что сумма увеличивается выбором
        /// одной из банкнот.
        /// </remarks>
        void BeginDeposit(Money minSum, Money maxSum);

        /// <summary>
        /// Сигнализирует о начала сессии BeginDeposit и отправляется до обработки начальной суммы.
        /// Отсюда можно получить ID сессии.
        /// </summary>
        event DepositStartedHandler OnDepositStarted;

        /// <summary>
        /// Корректирует депозит в пределах текущей сессии.
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="newAmount">Сумма, которую нужно начислить на счет. Положительная сумма прибавляетья к
        /// текущему депозиту, отрицательная - вычитается</param>
        /// <remarks>
        /// <c>AdjustDeposit</c> позволяет добавлять или убавлять фиксированную сумму к депозиту в пределах текущей
        /// сессии. Приемник вызывает событие <c>OnAdjustmentDeposit</c> для уведомления всех, кого это интерисует,
        /// и <c>OnCommitDeposit</c>, передавая туда скорректированный депозит, если сессия коммититься.
        /// В случае ошибки, приемник отправляет событие <c>OnError</c>.
        /// </remarks>
        void AdjustDeposit(SessionId sessionId, Money newAmount);
        /// <summary>
        /// Сигнализирует остальным подписчикам, что депозит корректируется.
        /// </summary>
        event VoidHandler OnAdjustmentDeposit;

        /// <summary>
        /// Отказаться от всей внесенной суммы
        /// </summary>
        void CancelDeposit();

        /// <summary>
        /// Получить имя службы. У активированных разных агентов приема могут быть различные имена.
        /// </summary>
        /// <returns>Имя службы.</returns>
        string GetServiceName();

        event Action<Deposit> OnCommitDeposit;
        event ErrorHandler OnError;
    }
}
