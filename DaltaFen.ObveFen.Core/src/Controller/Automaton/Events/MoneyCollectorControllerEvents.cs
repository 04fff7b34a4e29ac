using DaltaFen.Foundation.StateMachine;

namespace DaltaFen.ObveFen.Core.Controller.Automaton.Events
{
    public class MoneyCollectorControllerEvents
    {
        /// <summary>
        /// Команда на инициализацию контроллера.
        /// </summary>
        public static readonly IEvent Initialize = new BaseEvent("Initialize");

        /// <summary>
        /// Событие, произошедшее при инициализации контроллера.
        /// </summary>
        public static readonly IEvent Initialized = new BaseEvent("Initialized");

        /// <summary>
        /// Событие, произошедшее при ошибке инициализации контроллера.
        /// </summary>
        public static readonly IEvent InitializeError = new BaseEvent("InitializeError");

        /// <summary>
        /// Команда отправки на ВП запроса на оплату.
        /// </summary>
        public static readonly IEvent SendPaymentRequest = new BaseEvent("SendPaymentRequest");

        /// <summary>
        /// Команда на ожидание ответа от ВП.
        /// </summary>
        public static readonly IEvent WaitResponse = new BaseEvent("WaitResponse");

        /// <summary>
        /// Завершение процесса.
        /// </summary>
        public static readonly IEvent Finish = new BaseEvent("Finish");

        /// <summary>
        /// Переход в состояние ожидания.
        /// </summary>
        public static readonly IEvent Idle = new BaseEvent("Idle");

        /// <summary>
        /// Начать корректировку платежа.
        /// </summary>
        public static readonly IEvent BeginAdjustment = new BaseEvent("BeginAdjustment");

        /// <summary>
        /// Возникла ошибка корректировки платежа.
        /// </summary>
        public static readonly IEvent ErrorAdjustment = new BaseEvent("ErrorAdjustment");

        /// <summary>
        /// Начать прием денег.
        /// </summary>
        public static readonly IEvent BeginDeposit = new BaseEvent("BeginDeposit");

        /// <summary>
        /// Отмена внесения денег.
        /// </summary>
        public static readonly IEvent CancelDeposit = new BaseEvent("CancelDeposit");

        /// <summary>
        /// Отмена оплаты.
        /// </summary>
        public static readonly IEvent CancelPayment = new BaseEvent("CancelPayment");

        /// <summary>
        /// Возврат денег.
        /// </summary>
        public static readonly IEvent ReturnMoney = new BaseEvent("ReturnMoney");

        /// <summary>
        /// Отправка запроса на получение отчетов.
        /// </summary>
        public static readonly IEvent SendSubfunction = new BaseEvent("SendSubfunction");

        /// <summary>
        /// Возникла ошибка при обработке данных.
        /// </summary>
        public static readonly IEvent PaymentError = new BaseEvent("PaymentError");

        /// <summary>
        /// Отключить прима денег.
        /// </summary>
        public static readonly IEvent ControllerDisable = new BaseEvent("ControllerDisable");

        /// <summary>
        /// Включить прием денег.
        /// </summary>
        public static readonly IEvent ControllerEnable = new BaseEvent("ControllerEnable");

        /// <summary>
        /// Отмена платежа.
        /// </summary>
        public static readonly IEvent CancelTransaction = new BaseEvent("CancelTransaction");

        /// <summary>
        /// Печать отчета кассира.
        /// </summary>
        public static readonly IEvent PrintReviseCheck = new BaseEvent("PrintReviseCheck");

        public static readonly IEvent ReviseCheckPrinted = new BaseEvent("ReviseCheckPrinted");

        public static readonly IEvent PrintReviseCheckError = new BaseEvent("PrintReviseCheckError");
    }
}
