/*
 * Creates the card acceptor controller for the given settings. A new server connection and the
 * terminal number go to one of two controller types, and PermanentConnection decides which one.
 */
using DaltaFen.ObveFen.Core.Controller;
using DaltaFen.ObveFen.Core.ServerConnection;

namespace DaltaFen.ObveFen.Core.CardAcceptor
{
	public static class CardAcceptorControllerFactory
	{
		public static ICardAcceptorController Create(MoneyCollectorControllerSettings settings)
		{
			var serverConnection = new global::DaltaFen.ObveFen.Core.ServerConnection.ServerConnection(settings.ConnectionSettings);
			if (settings.ConnectionSettings.PermanentConnection)
			{
				return new CardAcceptorController(serverConnection, settings.TerminalNumber);
			}
			return new TransactionableCardAcceptorController(serverConnection, settings.TerminalNumber);
		}
	}
}
