using System;
using DaltaFen.Foundation.Common;
using DaltaFen.Foundation.Common.Infrastructure.Dbus;
using DaltaFen.Foundation.ServiceInterface;

namespace DaltaFen.Foundation.MoneyCollectorInterface
{
    /// <summary>
    /// Прием денег в наличном виде
    /// </summary>
    public delegate void DepositHandler(Money bill);
    public delegate void DepositStartedHandler(SessionId sessionId);
    public delegate void EnableHandler(bool isCancelEnabled, bool isCommitEnabled);


    /// <summary>
    /// Интерфейс приема денег в наличном виде 15
    /// </summary>
    [DaltaFenInterface(typeof(IBillAcceptor15))]
    public interface IBillAcceptor15
    {
        /// <summary>
        /// Команда запуска последовательности действий приема денег в наличном виде 
        /// </summary>
        void BeginDeposit(Money minSum, Money maxSum);
        /// <summary>
        /// Команда остановки последовательности действий приема денег в наличном виде 
        /// </summary>
        void EndDeposit();
        /// <summary>
        /// Команда возобновления последовательности действий приема денег в наличном виде 
        /// </summary>
        void ResumeDeposit();
        /// <summary>
        /// Команда подтверждения (фиксирования) суммы внесенной денег в наличном виде
        /// </summary>
        void CommitDeposit();
        /// <summary>
        /// Команда аннулирования суммы внесенной денег в наличном виде
        /// </summary>
        void CancelDeposit();

        /// <summary>
        /// Событие регистрирует начало последовательности действий
        /// </summary>
        event VoidHandler OnResumed;
        /// <summary>
        /// Событие фиксирования (подтверждения) суммы внесенной денег в наличном виде
        /// </summary>
        event Action<Deposit> OnCommitDeposit;
        /// <summary>
        /// Событие аннулирования суммы внесенной денег в наличном виде
        /// </summary>
        event VoidHandler OnCancelDeposit;

        /// <summary>
        /// Событие автоматического фиксирования (подтверждения) суммы внесенной денег в наличном виде и запись 
        /// в базу данных и включения заказа в обработку
        /// </summary>
        event DepositHandler OnDeposit;
        /// <summary>
        /// Событие разрешения активности кнопки добавления средств и кнопки завершения добавления средств.
        /// </summary>
        event EnableHandler OnDepositActionsEnabled;
        event ErrorHandler OnError;
    }
}
