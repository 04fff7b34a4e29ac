/*
 * Computes the DaltaFen interface name for ICardAcceptor once, before the class is first used.
 */
using DaltaFen.Foundation.Common.Infrastructure.Dbus;

namespace DaltaFen.Foundation.CardAcceptorInterface
{
	public class Address
	{
		public static readonly string InterfaceName = DaltaFenTypeExtension.GetDaltaFenInterfaceName (typeof(ICardAcceptor));
	}
}
