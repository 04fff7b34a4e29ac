using System.Reflection;

namespace DaltaFen.Foundation.Common.Infrastructure.PropertyPolling
{
    /// <summary>
    /// Класс события, несущий в себе информацию о том, какой объект вызвал это событие, с каким свойством произошли изменения, 
    /// то значение, которое было установлено и то, которое использовалось ранее.
    /// <para>Данный класс может использоваться для слушания событий об изменении свойства.</para>
    /// </summary>
    public class SimpleEvent : Event
    {
        /// <summary>
        /// Конструктор, устанавливающий параметры события.
        /// </summary>
        /// <param name="targetObject">Объект, содержащий опрашиваемое свойство.</param>
        /// <param name="property">Объект, предоставляющий информацию об опрашиваемом свойстве.</param>
        /// <param name="oldValue">Значение, которое установленно у свойства ранее.</param>
        /// <param name="newValue">Значение, которое установленно у свойстве сейчас.</param>
        public SimpleEvent(object targetObject, PropertyInfo property, object oldValue, object newValue)
        {
            TargetObject = targetObject;
            NewValue = newValue;
            OldValue = oldValue;
            Property = property;
        }

        /// <summary>
        /// Объект, содержащий опрашиваемое свойство.
        /// </summary>
        public object TargetObject { get; private set; }

        /// <summary>
        /// Объект, предоставляющий информацию об опрашиваемом свойстве.
        /// </summary>
        public PropertyInfo Property { get; private set; }

        /// <summary>
        /// Значение, которое установленно у свойства ранее.
        /// </summary>
        public object OldValue { get; private set; }
        
        /// <summary>
        /// Значение, которое установленно у свойстве сейчас.
        /// </summary>
        public object NewValue { get; private set; }

        /// <summary>
        /// Имя свойства объекта, с которым произошло событие.
        /// </summary>
        public string PropertyName
        {
            get { return Property.Name; }
        }
    }
}
