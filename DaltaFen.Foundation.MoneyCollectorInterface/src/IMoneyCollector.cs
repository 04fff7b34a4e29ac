using System;
using DaltaFen.Foundation.Common;
using DaltaFen.Foundation.Common.Infrastructure.Dbus;
using DaltaFen.Foundation.ServiceInterface;

namespace DaltaFen.Foundation.MoneyCollectorInterface
{
    public delegate void RequestDepositHandler(Deposit totalDeposite);

    [DaltaFenInterface(typeof(IMoneyCollector))]
    public interface IMoneyCollector : IService, IActivatable
    {
        void BeginDeposit(Money minSum, Money maxSum);

        void EndDeposit();

        void ResumeDeposit();

        void RequestDeposit();
        void CommitDeposit();

        void AdjustDeposit(SessionId sessionId, Money newAmount);

        void CancelDeposit();

        Deposit GetCurrentDeposit();

        /// <summary>
        /// Получить имя службы. У активированных разных агентов приема могут быть различные имена.
        /// </summary>
        /// <returns>Имя службы.</returns>
        string GetServiceName();

        event DepositStartedHandler OnDepositStarted;

        event VoidHandler OnResumed;

        event RequestDepositHandler OnRequestDeposit;

        event Action<Deposit> OnCommitDeposit;

        event VoidHandler OnAdjustmentDeposit;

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

        event Action OnCollectionStarted;
    }
}
