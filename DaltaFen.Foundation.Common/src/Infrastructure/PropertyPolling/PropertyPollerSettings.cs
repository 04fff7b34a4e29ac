using System;
using System.Reflection;

namespace DaltaFen.Foundation.Common.Infrastructure.PropertyPolling
{
    /// <summary>
    /// Состояние поллера.
    /// </summary>
    public enum PropertyPollerState
    {
        /// <summary>
        /// Опрос в состоянии готовности, то есть не приступил к опросу свойства и ожидает его запуска.
        /// </summary>
        Ready,
        /// <summary>
        /// Опрос свойства в процессе работы.
        /// </summary>
        Working,
        /// <summary>
        /// Опрос свойства принудительно остановлен.
        /// </summary>
        Stopped,
        /// <summary>
        /// Опрос свойства прервался вследствии возникновения ошибок.
        /// </summary>
        Crashed
    }

    /// <summary>
    /// Класс, предназначенный для предоставления настроек опроса свойства. Содержит в себе опрашиваемое свойство, объект или
    /// объект или экземпляр класса содержащий опрашиваемое свойство и таймаут опроса свойства. Также содержит необязательные приметры, к которым
    /// можно обращаться со стороны слушателя события, поступающего когда изменяется свойство объекта.
    /// </summary>
    public class PropertyPollerSettings
    {
        #region  Вложенный класс

        internal class UnspecifiedValue
        {
            private static UnspecifiedValue value;

            static UnspecifiedValue()
            {
                value = new UnspecifiedValue();
            }

            public static UnspecifiedValue Value
            {
                get { return value; }
            }
        }

        #endregion

        #region Поля

        private readonly object target;
        private readonly PropertyInfo property;
        private int timeout;
        private object expectedValue;
        private object expectedChangeFromValue;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Конструктор для создания экземпляра настроек опроса свойства объекта.
        /// </summary>
        /// <param name="target">Объект, свойство которого будет опрашиваться.</param>
        /// <param name="property">Свойство объекта, которое будет опрашиваться.</param>
        /// <param name="timeout">Таймаут опроса свойства объекта.</param>
        public PropertyPollerSettings(object target, PropertyInfo property, int timeout)
        {
            this.target = target;
            this.timeout = timeout;
            this.property = property;

            SetDefaultValues();
        }

        /// <summary>
        /// Конструктор для создания экземпляра настроек опроса свойства объекта.
        /// </summary>
        /// <param name="target">Объект при помощи которого можно получить свойство, информацию о котором предоставляет экземпляр переданный вторым аргументом.</param>
        /// <param name="propertyName">Имя свойства объекта-мишени.</param>
        /// <param name="timeout">Таймаут опроса свойства объекта.</param>
        public PropertyPollerSettings(object target, String propertyName, int timeout)
        {
            this.target = target;
            this.timeout = timeout;

            property = this.target.GetType().GetProperty(propertyName);

            if (property == null)
            {
                throw new ArgumentException(
                    String.Format("Object of type '{0}' has no property with name '{1}'", target.GetType().Name,
                                  propertyName), "propertyName");
            }

            SetDefaultValues();
        }

        /// <summary>
        /// Конструктор для создания экземпляра настроек опроса свойства объекта.
        /// </summary>
        /// <param name="target">Объект при помощи которого можно получить свойство, информацию о котором предоставляет экземпляр переданный вторым аргументом.</param>
        /// <param name="propertyName">Имя свойства объекта-мишени.</param>
        public PropertyPollerSettings(object target, String propertyName)
        {
            this.target = target;

            property = this.target.GetType().GetProperty(propertyName);

            if (property == null)
            {
                throw new ArgumentNullException(
                    String.Format("Object of type '{0} has no property with name '{1}'", target.GetType().Name,
                                  propertyName));
            }

            SetDefaultValues();
        }

        /// <summary>
        /// Конструктор для создания экземпляра настроек опроса свойства объекта.
        /// </summary>
        /// <param name="target">Объект, свойство которого будет опрашиваться.</param>
        /// <param name="property">Свойство объекта, которое будет опрашиваться.</param>
        public PropertyPollerSettings(object target, PropertyInfo property)
        {
            this.target = target;
            this.property = property;

            SetDefaultValues();
        }

        #endregion

        #region Защищенные открытые

        /// <summary>
        /// Объект, свойство которого будет опрашиваться.
        /// </summary>
        public object Target
        {
            get { return target; }
        }

        /// <summary>
        /// Свойство объекта, которое будет опрашиваться.
        /// </summary>
        public PropertyInfo Property
        {
            get { return property; }
        }

        /// <summary>
        /// Таймаут опроса свойства объекта.
        /// </summary>
        public int Timeout
        {
            get { return timeout; }
            internal set { timeout = value; }
        }

        /// <summary>
        /// Значение, с которого ожидается изменение свойства.
        /// </summary>
        public object ExpectedChangeFromValue
        {
            get { return expectedChangeFromValue; }
            set
            {
                if (value is UnspecifiedValue ||
                    value == null && (!property.PropertyType.IsValueType || Nullable.GetUnderlyingType(property.PropertyType) != null) ||
                    value != null && property.PropertyType.IsAssignableFrom(value.GetType()))
                {
                    expectedChangeFromValue = value;
                }
                else
                {
                    throw new ArgumentException(string.Format("The argument value '{0}' is incompatible the property type '{1}'", value != null ? value.ToString() : "null", property.PropertyType.Name));
                }
            }
        }

        /// <summary>
        /// Текущее ожидаемое значение свойства.
        /// </summary>
        public object ExpectedValue
        {
            get { return expectedValue; }
            set
            {
                if (value is UnspecifiedValue ||
                                    value == null && (!property.PropertyType.IsValueType || Nullable.GetUnderlyingType(property.PropertyType) != null) ||
                                    value != null && property.PropertyType.IsAssignableFrom(value.GetType()))
                {
                    expectedValue = value;
                }
                else
                {
                    throw new ArgumentException(string.Format("The argument value '{0}' is incompatible the property type '{1}'", value != null ? value.ToString() : "null", property.PropertyType.Name));
                }
            }
        }

        /// <summary>
        /// Будут ли обработчики событий от checker-а вызываться асинхронно.
        /// </summary>
        public bool AsyncHandling { get; set; }

        /// <summary>
        /// Продолжать ли опрос при ошибках, возникающих при чтении свойств объекта.
        /// </summary>
        public bool IgnorePropertyReadingFailures { get; set; }

        #endregion

        #region Закрытые методы

        private void SetDefaultValues()
        {
            ExpectedChangeFromValue = UnspecifiedValue.Value;
            ExpectedValue = UnspecifiedValue.Value;
        }

        #endregion
    }
}
