/*
 * Turns a stream of ping results and network-down notices into an availability flag and a numeric
 * signal level.
 */
namespace DaltaFen.Foundation.Common.Infrastructure.NetworkIndicator
{
    public interface ISignalLevelCalculationStrategy
    {
        void AddPingResult(PingResult pingResult);
        void OnNetworkDown();
        bool IsNetworkAvailable();
        double GetSignalLevel();
    }
}
