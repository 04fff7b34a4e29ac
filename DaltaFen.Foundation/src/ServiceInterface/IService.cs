using DaltaFen.Foundation.Common;
using DaltaFen.Foundation.Common.Infrastructure.Dbus;

namespace DaltaFen.Foundation.ServiceInterface
{
    public delegate void VoidHandler();

    public delegate void OperationExecutionResultHandler(OperationIdentifier operationId, OperationExecutionResult result);

    public delegate void PropertiesChangedHandler(Property[] properties);

    [DaltaFenInterface(typeof(IActivatable))]
    public interface IActivatable
    {
        /// <summary>
        /// Активация сервера сервисного меню.
        /// </summary>
        event VoidHandler OnActivated;

        /// <summary>
        /// Деактивация сервера сервисного меню.
        /// </summary>
        event VoidHandler OnDeactivated;

        /// <summary>
        /// Метод, для активации сервера сервисного меню.
        /// </summary>
        void Activate();
    }

    /// <summary>
    /// Общий шаблонный сервис, может быть прототипом
    /// любого другого сервиса.
    /// </summary>
    [DaltaFenInterface(typeof(IService))]
    public interface IService : IActivatable
    {
        /// <summary>
        /// Возвращает список полей для заполнения контроллера подсервиса
        /// </summary>
        /// <returns></returns>
        Property[] GetProperties();

        /// <summary>
        /// Возвращает одно поле зная его имя
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        Property GetProperty(string name);

        /// <summary>
        /// Сигнал об ошибке сервера.
        /// Причина: недоступен сервер,
        /// неизвестный метод вызова, неизвестно поле.
        /// </summary>
        event ErrorHandler OnError;

        /// <summary>
        /// Сигнал получения сервером изменений для полей сервиса.
        /// </summary>
        event PropertiesChangedHandler OnPropertiesChanged;
    }
}
