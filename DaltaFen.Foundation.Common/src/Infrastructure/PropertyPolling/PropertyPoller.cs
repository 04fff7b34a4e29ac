using System;
using System.Reflection;
using System.Threading;
using LoggingFoundation;

namespace DaltaFen.Foundation.Common.Infrastructure.PropertyPolling
{
    public delegate void PropertyValueChangedHandler(object sender, SimpleEvent e);

    internal class ObjectPropertyReadingFailure
    {
        private static ObjectPropertyReadingFailure value;

        static ObjectPropertyReadingFailure()
        {
            value = new ObjectPropertyReadingFailure();
        }

        public static ObjectPropertyReadingFailure Value
        {
            get { return value; }
        }

        private ObjectPropertyReadingFailure() { }
    }

    /// <summary>
    /// Класс осуществляющий опрос свойства заданного объекта. 
    /// <br><para>При обнаружении изменения значения свойства вызывается событие «OnPropertyValueChanged», на которое можно
    /// подписаться.
    /// </para></br>
    /// Чтобы начать или закончить опрос свойства в классе следует вызвать соответственно методы Start и Stop.
    /// </summary>
    public class PropertyPoller : PropertyPollerBase
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private Thread monitoringThread;
        private object oldValue;
        private readonly bool trackSpecificValue;
        private readonly bool trackSpecificChange;
        private PropertyValueChangedHandler eventHandler;
        private readonly Action<Exception> onException;
        private bool isStopped;

        #region  Конструкторы

        /// <summary>
        /// Конструктор по умолчанию для создания опросчика свойства.
        /// </summary>
        /// <param name="pollerSettings"> - предоставляет объект с настройками опроса свойства - объект опроса, само опрашиваемое свойство,
        /// и таймаут опроса. 
        /// </param>
        /// <param name="handler"> - метод-обработчик возникающего после изменения свойства события.
        /// </param>
        public PropertyPoller(PropertyPollerSettings pollerSettings, PropertyValueChangedHandler handler)
            :
                this(pollerSettings, handler, exception => { })
        {
        }

        /// <summary>
        /// Конструктор для создания опросчика свойства, который расширяет конструктор по-умолчанию, добавляя возможность 
        /// перехватывать исключения при чтении свойства объекта. То есть если требуется обрабатывать ошибки опроса, достаточно
        /// задать способ обработки ошибок в методе <paramref name="onException"/>
        /// </summary>
        /// <param name="pollerSettings"> - предоставляет объект с настройками опроса свойства - объект опроса, само опрашиваемое свойство,
        /// и таймаут опроса. 
        /// </param>
        /// <param name="handler"> - метод-обработчик возникающего после изменения свойства события.
        /// </param>
        /// <param name="onException"> - задает то, как следует реагировать на исключения, которые могут возникать при чтении значения свойства.
        /// По-умолчанию при возникновении исключения при обращении к свойству выводится информация об ошибке и работа опроса останавливается.
        /// </param>
        public PropertyPoller(PropertyPollerSettings pollerSettings, PropertyValueChangedHandler handler, Action<Exception> onException)
        {
            if (pollerSettings == null)
            {
                throw new ArgumentNullException("pollerSettings");
            }

            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }

            if (onException == null)
            {
                throw new ArgumentNullException("onException");
            }

            settings = pollerSettings;

            trackSpecificValue = !(settings.ExpectedValue is PropertyPollerSettings.UnspecifiedValue) &&
                                    settings.ExpectedChangeFromValue is PropertyPollerSettings.UnspecifiedValue;

            trackSpecificChange = !(settings.ExpectedValue is PropertyPollerSettings.UnspecifiedValue) &&
                                  !(settings.ExpectedChangeFromValue is PropertyPollerSettings.UnspecifiedValue);

            eventHandler = handler;
            this.onException = onException;

            OnPropertyValueChanged += handler;    
        }

        #endregion

        /// <summary>
        /// Событие, бросаемое при обнаружении изменения значения свойства.
        /// </summary>
        public event PropertyValueChangedHandler OnPropertyValueChanged = (s, e) => { };

        #region Свойства, предоставляющие защищенный доступ к настройкам опроса свойства

        /// <summary>
        /// Опрашиваемое свойство.
        /// </summary>
        public PropertyInfo Property
        {
            get { return settings.Property; }
        }

        /// <summary>
        /// Объект или экземпляр класса содержащий опрашиваемое свойство.
        /// </summary>
        public object Target
        {
            get { return settings.Target; }
        }

        /// <summary>
        /// Таймаут опроса свойства в мс.
        /// </summary>
        public int Timeout
        {
            get { return settings.Timeout; }
        }

        #endregion

        #region Реализация методов базового класса

        public PropertyValueChangedHandler EventHandler
        {
            get { return eventHandler; }
        }

        protected override void DoMonitor()
        {
            pollerState = PropertyPollerState.Working;

            bool success;

            oldValue = ReadTargetProperty(out success);

            bool readingSuccessful = success || settings.IgnorePropertyReadingFailures;
            while (readingSuccessful && !isStopped && monitoringThread == Thread.CurrentThread)
            {
                Thread.Sleep(Timeout);

                object newValue = ReadTargetProperty(out success);

                readingSuccessful = success || settings.IgnorePropertyReadingFailures;

                if (!(newValue is ObjectPropertyReadingFailure) && !Equals(oldValue, newValue))
                {
                    if (trackSpecificChange)
                    {
                        if (!Equals(oldValue, newValue) && Equals(oldValue, settings.ExpectedChangeFromValue) && Equals(newValue, settings.ExpectedValue))
                        {
                            RaisePropertyValueChangedEvent(newValue);
                        }
                    }
                    else if (trackSpecificValue)
                    {
                        if (!Equals(oldValue, newValue) && Equals(newValue, settings.ExpectedValue))
                        {
                            RaisePropertyValueChangedEvent(newValue);
                        }
                    }
                    else
                    {
                        if (!Equals(newValue, oldValue))
                        {
                            RaisePropertyValueChangedEvent(newValue);
                        }
                    }

                    oldValue = newValue;
                }
            }

            // Stop, or Start called from a change handler, sets the state itself.
            if (!isStopped && monitoringThread == Thread.CurrentThread)
                pollerState = PropertyPollerState.Crashed;
        }
        
        public override void Start()
        {
            Stop();

            isStopped = false;
            pollerState = PropertyPollerState.Working;

            monitoringThread = new Thread(DoMonitor);
            monitoringThread.Start();
        }

        public override void Stop()
        {
            isStopped = true;

            // A change handler that stops or restarts its poller runs on the monitoring thread,
            // which then ends by itself once the handler returns.
            if (monitoringThread.IsNotNull() && monitoringThread != Thread.CurrentThread)
            {
                monitoringThread.Join();
            }

            pollerState = PropertyPollerState.Stopped;
        }

        #endregion

        /// <summary>
        /// Метод, выполняет бросок события изменения значения свойства.
        /// </summary>
        private void RaisePropertyValueChangedEvent(object newValue)
        {
            object previousValue = oldValue;

            if (settings.AsyncHandling)
            {
                Action action = () => OnPropertyValueChanged(this,
                                                             new SimpleEvent(settings.Target, settings.Property,
                                                                             previousValue, newValue));
                action.BeginInvoke(null, null);
            }
            else
            {
                OnPropertyValueChanged(this, new SimpleEvent(settings.Target, settings.Property, oldValue, newValue));
            }
        }

        private object ReadTargetProperty(out bool success)
        {
            lock (settings.Target)
            {
                try
                {
                    object value = settings.Property.GetValue(settings.Target, null);
                    success = true;
                    return value;
                }
                catch (Exception e)
                {
                    log.ErrorFormat("Не удалось прочитать свойство {0} объекта {2}, возникла ошибка: {1}", settings.Property.Name, e, settings.Target); 
                    success = false;
                    onException(e);
                    return ObjectPropertyReadingFailure.Value;
                }
            }
        }
    }
}
