using DaltaFen.Foundation.Common.Infrastructure.Dbus;
using System;

namespace DaltaFen.Foundation.ServiceMenuInterface
{
    public delegate void AvailabilityChanged(bool state);

    [DaltaFenInterface(typeof(IServiceMenu))]
    public interface IServiceMenu
    {
        /// <summary>
        ///  Получение информации о локальном сервисном меню
        /// </summary>
        ServiceMenuInfo ServiceMenuInfo { get;  }

        /// <summary>
        ///  Вызов операции в сервисном меню
        /// </summary>
        /// <param name="operationName">Имя операции</param>
        void InvokeOperation(string operationName);

        /// <summary>
        ///  Доступен ли сервис
        /// </summary>
        bool ServiceAvailable { get; }

        /// <summary>
        ///  Событие о недоступности сервиса
        /// </summary>
        event AvailabilityChanged AvailabilityChanged;

        /// <summary>
        ///  Возвращает массив свойств сервисного меню
        /// </summary>
        /// <returns>Массив свойств</returns>
        DaltaFen.Foundation.ServiceInterface.Property[] GetProperties();

        /// <summary>
        ///  Событие об обновлении свойств сервисного меню
        /// </summary>
        event Action PropertiesChanged;
    }
}
