/*
 * Answers whether the network is currently available.
 */
namespace DaltaFen.Foundation.Common.Infrastructure.NetworkIndicator
{
    public interface INetworkIndicator
    {
        bool IsNetworkAvailable();
    }
}
