using DaltaFen.Foundation.Common.Infrastructure.Dbus;
using System;

namespace DaltaFen.Foundation.ServiceInterface
{
    [DaltaFenInterface(typeof(ISpontaneouslyActivatable))]
    public interface ISpontaneouslyActivatable : IActivatable
    {
        /// <summary>
        /// Событие, сообщающее что подсистему нужно уже активировать, но нет способов связи контекстов
        /// </summary>
        event Action ActivateMePlease;
    }
}
