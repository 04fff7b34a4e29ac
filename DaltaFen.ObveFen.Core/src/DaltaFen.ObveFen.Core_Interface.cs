namespace DaltaFen.ObveFen.Core
{
    using System;
    using DaltaFen.Foundation.Common;
    using DaltaFen.Foundation.ServiceInterface;
    using DaltaFen.Foundation.CardAcceptorInterface;
    using DaltaFen.ObveFen.Core.Protocol.Constants;

    /**
     * Интерфейс контроллера управления картоприменником.
     */
    public interface ICardAcceptorController : IDisposable
    {
        /**
         * Процедура инициализации взаимодействия с устройством.
         */
        void InitializeConnection();

        /**
         * Выполнить операцию Purchase.
         */
        void SendPurchaseMessage(Money authorizeSum);

        /**
         * Выполнить операцию Authorize.
         */
        void SendAuthorizeMessage(Money minSum);

        /**
         * Предавторизация.
         */
        void SendPerchaseAuthorizeMessage(Money authorizeSum);

        /**
         * Корректировка.
         */
        void SendAdjastmentMessage(TransactionInfo transactionInfo, Money adjastmentAmount);

        /**
         * Отмена операции.
         */
        void CancelPurchase(TransactionInfo transactionInfo);

        /**
         * Отправить сообщение возврата денег
         */
        void SendReturnMoneyMessage(TransactionInfo transactionInfo, Money sum);
        
        /**
         * Отправляем запрос баланса для терминала
         */
        void SendBalanceRequest();

        /**
         * Сообщения, отсылаемые терминалу для выполнения серверных функций
         */
        void SendSrvFunction(SrvSubfunction subfunction);

        /**
         * Отсылает запрос включения тестового режима с целью получения последующих 
         * сообщений терминала, содержащих серийный номер терминала 
         */
        void GetTernminalNumber();
        /**
         * Событие, возникающее при удачном Purchase.
         */
        event System.Action<TransactionInfo> OnPurchase;

        /**
         * Событие, возникающее при удачной операции возврата денег
         */
        event System.Action<TransactionInfo> OnReturnMoney;

        /**
         * Событие, возникающее при удачной авторизации.
         */
        event System.Action<TransactionInfo> OnAuthorize;

        /**
         * Событие, возникающее при удачной корректировке.
         */
        event System.Action<TransactionInfo> OnAdjustment;

        /**
         * Событие, возникающее при удачной отмене операции.
         */
        event System.Action<TransactionInfo> OnCancelPurchase;
        
        /**
         * Событие, возникающее при неудачных операциях.
         */
        event System.Action<TransactionInfo> OnError;

        /**
         * Событие, возникающее при получении необработанных данных от картоприемника.
         */
        event System.Action<TransactionInfo> OnDataReceive;

        /**
         * Событие, возникающее при получении баланса терминала.
         */
        event System.Action<TransactionInfo> OnBalanse;

        event System.Action<InfoMessage> OnInfoReceive;

        event System.Action<SrvSubfunctionInfo> OnSrvSubfunction;

        event System.Action<int> OnTerminalNumberReceived; //событие получения номера терминала


        /**
         * Событие оповещает о том, что контроллер недоступен.
         */
        event System.Action OnBusy;

        /**
         * Идентификатор терминала 
         */
        string DeviceId { get; }
    }


    /**
     * Интерфейс контроллера управления устройством приема наличных/ODM.
     */
    public interface IMoneyCollectorController : IDisposable {
        /** Начать прием наличных. */
        void BeginDeposit(Money minSum, Money maxSum);

        /** Предварительно авторизовать операцию. */
        void AuthorizeSales(Money authorizeSum);

        /** Отменить прм наличных. */
        void CancelDeposit();

        /** Завершить прием наличных. */
        void AdjustDeposit(int sessionId, Money newAmount);

        /** Отменить платеж и возверврнть деньги. */
        void CancelPayment(int sessionId);

        /** Возвернуть деньги. */
        void ReturnMoney(int sessionId, Money amount);

        /** Событие открытия сессии. */
        event System.Action<int> OnOpenSession;

        /** Событие, возникает при успешном завершении операции приема наличных. */
        event System.Action<PaymentDeposit> OnPaymentTransactionSuccess;

        /** Событие, возникает когда не удалось завершить операцию с терминалом. */
        event System.Action<ErrorDescription> OnPaymentTransactionError;

        /** Событие сигнализирует о том что пользователю были возвращены деньги в следствии отмены транзакции.*/
        event System.Action OnMoneyReturned;

        /** Событие сигнализирует о том что текущая транзакция успешно завершена. */
        event System.Action OnPaymentCanceled;

        /** Событие возникает при получении положительного ответа на отправленный запрос с командой контроллеру на возврат денег. */
        event System.Action<SrvSubfunctionInfo> OnSrvSubfunctionResponse;
       
        /** Событие, возникающее при неудачной попытке отмены операции. */
        event System.Action<ErrorDescription> OnCancelPaymentError;

        /** Событие, возникающее при неудачной попытке возврата денег. */
        event System.Action<ErrorDescription> OnReturnMoneyError;
        
        /** Событие, возникающее если чек удачно распечатан. */
        event System.Action OnReviseChecksPrinted;

        /** Событие, возникающее если при печатали чека возникла ошибка. */
        event System.Action OnReviseChecksPrinterError;

        /** Событие, возникающее если корректировка завершена с ошибкой. */
        event System.Action<ErrorDescription> OnAdjustmentError;

        /** Событие, возникающее если корректировка завершена без ошибки. */
        event System.Action OnAdjustmentSuccess;

        /** Получить идентификатор платежной сессии. */
        int GetCurrentSessionId();

        /** Получить перечень прима. */
        PaymentDeposit GetCurrentDeposit();

        /** Получить идентификатор устройства. */
        string GetDeviceid();
        
        void Start();

        bool IsAvailable();
        
        /** старое событие о том, что на терминале включилось что-то, куда надо бы переходить на страницу "подождите 15 минут" или типа того */
        event System.Action<bool> AvailabilityChanged;

        void PrintReviseChecks();

        void TestHost();

        void TestPinPad();

        void CallApplicationMenu();

        void KillZombyTransactions();
    }

    /** Информационный/контекстный интерфейс устройства */
    public interface IServiceContext {
        void Activated();

        void Deactivated();

        void HideScreen();

        void ShowInsertCard();

        void ShowEnterPaymentSum(Action cancelCallback, System.Action<Money> proceedCallback);

        void ShowOperationInProgress();

        void ShowCardOperationError(Action callback);

        void ShowCardOperationSuccess(Action callback);

        void ShowInfoMessage(System.Action callback, string message);
        void ShowTerminalInfoMessage(string message);
        void ShowCheckPrinted();
        void ShowPrinterError();
        void ShowAdjustingTerminalInfoMessage(string serverStatusIdMessage);
    }
}
