/*
 * Pings a host with a given packet size, packet count and socket timeout, and returns a
 * PingResult.
 */
namespace DaltaFen.Foundation.Common.Infrastructure.NetworkIndicator
{
    public interface IPing
    {
        PingResult PingHost(string hostName, int packetSize, int packetsCount, int socketTimeout);
    }
}
