/*
 * Wraps a TcpClient that talks to the payment server at the IP address and port given in the
 * settings. Connect must come before Send, which throws InvalidOperationException when there is no
 * connection. Connect, Send and Read turn socket and IO failures into ServerIOException, so
 * callers only have to catch one exception type.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using LoggingFoundation;
using DaltaFen.ObveFen.Core.Controller;

namespace DaltaFen.ObveFen.Core.ServerConnection
{
	public class ServerConnection : IServerConnection, IDisposable
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private readonly ServerConnectionSettings settings;
		private readonly IPEndPoint serverAddress;
		private TcpClient client;

		public bool IsConnected
		{
			get { return client != null && client.Connected; }
		}

		public ServerConnection(ServerConnectionSettings settings)
		{
			this.settings = settings;

			// IPAddress.Parse accepts only a literal IP address and throws FormatException
			// otherwise. The constructor does not catch it.
			var address = IPAddress.Parse(settings.PaymentServerAddress);
			serverAddress = new IPEndPoint(address, settings.PaymentServerPort);

			client = new TcpClient
				{
					ReceiveTimeout = settings.ReceiveMessageTimeout,
					SendTimeout = settings.SendMessageTimeout
				};
		}

		public void Connect()
		{
			try
			{
				if (!IsConnected)
				{
					log.DebugFormat("Установка связи с терминалом. Адрес {0}, порт {1}", serverAddress.Address, serverAddress.Port);
					// The old client is closed and a new one is built with the same timeouts,
					// because a closed TcpClient cannot be connected again.
					client.Close();
					client = new TcpClient
					{
						ReceiveTimeout = settings.ReceiveMessageTimeout,
						SendTimeout = settings.SendMessageTimeout
					};
					client.Connect(serverAddress);
				}
			}
			catch (SocketException ex)
			{
				throw new ServerIOException("Socket Connection error: " + ex.Message, ex);
			}
			catch (IOException ex)
			{
				throw new ServerIOException("Connection error", ex);
			}
		}

		public void Send(byte[] data)
		{
			try
			{
				// This check is inside the try, but ArgumentNullException is neither a
				// SocketException nor an IOException, so it reaches the caller unwrapped.
				if (data == null)
				{
					throw new ArgumentNullException("data");
				}
				if (!IsConnected)
				{
					throw new InvalidOperationException("Connection is not established");
				}

				NetworkStream stream = client.GetStream();
				stream.Write(data, 0, data.Length);
				stream.Flush();
			}
			catch (SocketException ex)
			{
				throw new ServerIOException("Data write error", ex);

			}
			catch (IOException ex)
			{
				throw new ServerIOException("Data write error", ex);
			}
		}

		public byte[] Read(int count)
		{
			try
			{
				return client.ReadData(count);
			}
			catch (SocketException ex)
			{
				throw new ServerIOException("Data read error", ex);
			}
			catch (IOException ex)
			{
				throw new ServerIOException("Data read error", ex);
			}
		}

		public bool IsDataAvailable()
		{
			// Not wrapped: GetStream throws InvalidOperationException when the client is not
			// connected.
			return client.GetStream().DataAvailable;
		}
		
		#region IConnection

		bool IServerConnection.IsConnected()
		{
			return client != null && client.Connected;
		}

		/// <summary>
		/// The client is closed only while it is connected.
		/// </summary>
		public void Dispose()
		{
			if (client != null && client.Connected)
			{
				client.Close();
			}
		}

		#endregion
	}
}
