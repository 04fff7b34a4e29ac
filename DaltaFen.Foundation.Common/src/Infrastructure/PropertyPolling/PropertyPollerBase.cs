namespace DaltaFen.Foundation.Common.Infrastructure.PropertyPolling
{
    /// <summary>
    /// Базовый класс, для поллеров свойств, чтобы выполнять общую работу, связанную с настройкой проверки свойст.
    /// </summary>
    public abstract class PropertyPollerBase
    {
        #region Защищенные поля

        /// <summary>
        /// Настройки проверки свойства
        /// </summary>
        protected PropertyPollerSettings settings;

        /// <summary>
        /// Состояние поллера.
        /// </summary>
        protected PropertyPollerState pollerState;

        #endregion

        #region Открытые свойства

        /// <summary>
        /// Состояние поллера.
        /// </summary>
        public PropertyPollerState PollerState
        {
            get { return pollerState; }
        }

        /// <summary>
        /// Происходит ли обработка асинхронно или нет.
        /// </summary>
        public bool AsyncHandling
        {
            get { return settings.AsyncHandling; }
        }

        /// <summary>
        /// Значение, с которого ожидается изменение свойства.
        /// </summary>
        public object ExcpectToChangeFromValue
        {
            get { return settings.ExpectedChangeFromValue; }
        }

        /// <summary>
        /// Текущее ожидаемое значение свойства.
        /// </summary>
        public object ExcpectToChangeToValue
        {
            get { return settings.ExpectedValue; }
        }

        /// <summary>
        /// Настройки проверки свойства.
        /// </summary>
        public PropertyPollerSettings Settings
        {
            get { return settings; }
        }

        #endregion

        #region Закрытые методы

        /// <summary>
        /// Метод, выполняющий мониторинг свойства.
        /// </summary>
        protected abstract void DoMonitor();

        #endregion

        #region Открытые методы

        /// <summary>
        /// Запускает деятельность по мониторингу свойства по заранее определенному интервалу.
        /// </summary>
        public abstract void Start();

        /// <summary>
        /// Принудительно останавливает деятельность по мониторингу свойства.
        /// </summary>
        public abstract void Stop();

        #endregion
    }
}
