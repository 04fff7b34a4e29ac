/*
 * Sends ICMP echo requests over a raw IPv4 socket and times the replies with
 * Environment.TickCount. For each requested packet, the private overload resolves the target and
 * the local host, opens a new socket, sends the same packet data, then reads until an echo reply
 * from the target arrives or the receive fails. Each attempt yields a round trip in milliseconds
 * or -1, and these are collected into a PingResult. Failed host resolution and socket errors
 * surface as NetworkException.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace DaltaFen.Foundation.Common.Infrastructure.NetworkIndicator
{
	public class Ping : IPing
	{
        /// <summary>
        /// The receive buffer is an instance field shared by every attempt, so one Ping instance
        /// should not run PingHost on two threads at once.
        /// </summary>
        private byte[] receiveBuffer = new byte[MaxPacketSize];
        private const int SocketError = -1;
        private const int MaxPacketSize = 65535;

        public PingResult PingHost(string hostName, int pingBytes, int packetsCount, int pingTimeout)
        {
            var packet = new IcmpPacket(pingBytes);
            var pingResult = new PingResult();

            for (int i = 0; i < packetsCount; i++)
            {
                // Each attempt's result, a time or -1, is stored in order.
                int currentResult = PingHost(pingTimeout, hostName, packet.Data);
                pingResult.AddPingResult(currentResult);
            }

            return pingResult;
        }

	    private int PingHost(int pingTimeout, string hostName, byte[] byteSendBuffer)
	    {
            // The host is resolved again on every attempt. These lookups sit outside the try, so
            // their NetworkException reaches the caller unwrapped.
            IPEndPoint targetEndPoint = GetTargetEndPoint(hostName);
		    // The local endpoint only seeds ReceiveFrom, which overwrites it with each sender, and
		    // appears in the error message.
		    EndPoint sourceEndPoint = GetSourceEndPoint();

		    Socket pingSocket = null;
		    try
		    {
			pingSocket = new Socket(AddressFamily.InterNetwork, SocketType.Raw, ProtocolType.Icmp);

			pingSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, pingTimeout);
			pingSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, pingTimeout);
			int sendTime = SendRequest(pingSocket, byteSendBuffer, targetEndPoint);

			int receiveTime = ReadResponse(pingSocket, sourceEndPoint, targetEndPoint.Address);

			// A send at tick 1000 and a reply read at tick 1012 give 12 ms.
			int result = (receiveTime == SocketError) ? SocketError : receiveTime - sendTime;

			pingSocket.Shutdown(SocketShutdown.Both);
                pingSocket.Close();

			// A reply slower than the timeout counts as lost: 1500 ms against a 1000 ms timeout
			// returns -1.
			return result <= pingTimeout ? result : SocketError;
		    }
		    catch (Exception e)
		    {
			    // Socket creation, option and send failures are wrapped with the target and source
			    // endpoints.
			    throw new NetworkException("Error occured while sending ping to " + targetEndPoint + " from " +
									    sourceEndPoint, e);
		    }
		    finally
		    {
			    // This releases the socket when an exception skips the Close above.
			    if (pingSocket != null)
				    pingSocket.Close();
		    }
	    }

	    private int SendRequest(Socket pingSocket, byte[] byteSendBuffer, EndPoint targetEndPoint)
	    {
		    // The tick is taken before SendTo, so the time spent sending counts toward the round
		    // trip.
		    int sendTime = Environment.TickCount;
		    if(pingSocket.SendTo(byteSendBuffer, byteSendBuffer.Length, SocketFlags.None, targetEndPoint) == SocketError)
		    {
			    throw new NetworkException("Socket error");
		    }

		    return sendTime;
	    }

	    /// <summary>
	    /// Receive failures, a socket timeout included, are caught and returned as -1 instead of
	    /// thrown.
	    /// </summary>
	    private int ReadResponse(Socket pingSocket, EndPoint sourceEndPoint, IPAddress targetAddress)
	    {
		    int receiveTime;
		    while(true)
		    {
			    try
			    {
				    int bytesCountReceive = pingSocket.ReceiveFrom(receiveBuffer, MaxPacketSize, SocketFlags.None,
					                                           ref sourceEndPoint);

				    // The time is taken at every receive, but only the accepted packet's time is
				    // returned.
				    receiveTime = Environment.TickCount;

				    if(bytesCountReceive == SocketError)
				    {
					    return SocketError;
				    }

				    // A raw socket gets every ICMP packet of the host, the echo request to loopback
				    // included: only an echo reply (type 0, after the IP header) from the target counts.
				    if(bytesCountReceive == 0 || receiveBuffer[(receiveBuffer[0] & 0x0F) * 4] != 0 ||
				       !((IPEndPoint)sourceEndPoint).Address.Equals(targetAddress))
				    {
					    // The low nibble of byte 0 is the IP header length in 32-bit words: 0x45
					    // gives 5 × 4 = 20, where the ICMP type byte sits. Skipped packets restart
					    // the wait, so the socket timeout applies per packet, and the caller's
					    // timeout comparison bounds the total.
					    continue;
				    }

				    break;
			    }
			    catch
			    {
				    return SocketError;
			    }
		    }

		    return receiveTime;
	    }

	    private EndPoint GetSourceEndPoint()
	    {
		    // The first IPv4 address of the local host name is used.
		    IPHostEntry localHost = Dns.GetHostEntry(Dns.GetHostName());
		    return new IPEndPoint(GetAddress(localHost), 0);
	    }

	    private IPEndPoint GetTargetEndPoint(string hostName)
	    {
		    IPHostEntry pingTarget;
		    try
		    {
			    // Any DNS failure becomes a NetworkException that names the host.
			    pingTarget = Dns.GetHostEntry(hostName);
		    }
		    catch (Exception e)
		    {
			    throw new NetworkException("Host " + hostName + " unreachable", e);
		    }
            
		    return new IPEndPoint(GetAddress(pingTarget), 0);
	    }

	    private IPAddress GetAddress(IPHostEntry pingTarget)
	    {
		    // Only IPv4 addresses qualify, because the socket is InterNetwork. The first one in
		    // DNS order is taken.
		    var address = pingTarget.AddressList.Where(x => x.AddressFamily == AddressFamily.InterNetwork).FirstOrDefault();

		    if(address == null)
		    {
			    throw new NetworkException("Cannot retrieve IPv4 address");
		    }

		    return address;
		}
	}
}
