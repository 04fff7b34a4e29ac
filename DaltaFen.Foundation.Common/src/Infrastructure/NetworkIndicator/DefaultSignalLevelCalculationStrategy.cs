/*
 * Keeps recent PingTimeouts values in a list created with capacity MaxFailingPackets. The signal
 * level is the share of stored values other than -1, and the network counts as available whenever
 * that share is above zero. A lock guards the list so results can be added, cleared and read from
 * different threads.
 */
using System;
using System.Linq;
using DaltaFen.Foundation.Common.Utils;

namespace DaltaFen.Foundation.Common.Infrastructure.NetworkIndicator
{
	public class DefaultSignalLevelCalculationStrategy : ISignalLevelCalculationStrategy
	{
		private CircularList<int> pings;
		private readonly Object syncObject = new Object();

		public DefaultSignalLevelCalculationStrategy(NetworkIndicatorSettings config)
		{
			pings = new CircularList<int>(config.MaxFailingPackets);
		}

		public void AddPingResult(PingResult pingResult)
		{
			lock (syncObject)
			{
				pings.Add(pingResult.PingTimeouts);
			}
		}

		public void OnNetworkDown()
		{
			lock (syncObject)
			{
				// Emptying the list drops the level to 0 until new results arrive.
				pings.Clear();
			}
		}

		public bool IsNetworkAvailable()
		{
			return GetSignalLevel() != 0;
		}

		public double GetSignalLevel()
		{
			lock (syncObject)
			{
				if (pings.Count() == 0)
					return 0;

				// Example: stored values 12, -1, 30 and 7 give 3 / 4 = 0.75.
				return (double)pings.Where(x => x != -1).Count() / pings.Count();
			}
		}
	}
}
