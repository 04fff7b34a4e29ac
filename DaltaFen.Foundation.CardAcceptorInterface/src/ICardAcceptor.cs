/*
 * Declares a contract to authorize a sale for a Money amount, plus an error event, tagged with a
 * DaltaFen interface attribute.
 */
using DaltaFen.Foundation.Common;
using DaltaFen.Foundation.Common.Infrastructure.Dbus;
using DaltaFen.Foundation.ServiceInterface;

namespace DaltaFen.Foundation.CardAcceptorInterface
{
    [DaltaFenInterface (typeof(ICardAcceptor))]
    public interface ICardAcceptor
    {
        void AuthorizeSales(Money amount);
        event ErrorHandler OnAuthorizeError;
    }
}
