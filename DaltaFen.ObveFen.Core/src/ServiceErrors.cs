/*
 * Shared error descriptions that the service reports. Each pairs a negative code with a Russian
 * message: -10 for lost contact with the coin dispenser, -2 for a device that was not found, and
 * -100 for an internal service failure.
 */
using DaltaFen.Foundation.CardAcceptorInterface;
using DaltaFen.Foundation.Common;
using DaltaFen.Foundation.Common.Infrastructure;
using DaltaFen.Foundation.ServiceInterface;
using DaltaFen.Foundation.Common.Storage;
using DaltaFen.ObveFen.Core.Controller;

namespace DaltaFen.ObveFen.Core
{
    public static class ServiceErrors
    {
        public static readonly ErrorDescription NoConnection = new ErrorDescription(-10, "Ошибка связи с диспенсером монет");
        public static readonly ErrorDescription UnknownDevice = new ErrorDescription(-2, "Устройство не найдено");
        public static readonly ErrorDescription InternalError = new ErrorDescription(-100, "Внутренняя ошибка сервиса");
    }
}
