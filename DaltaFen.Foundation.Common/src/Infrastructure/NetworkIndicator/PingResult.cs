/*
 * Collects per-packet round-trip times in the order they were sent, with -1 marking a lost packet.
 * SentPackets counts every entry, while TransmitedPackets counts only those that got a reply: for
 * 12, -1, 30 they are 3 and 2.
 */
using System.Collections.Generic;
using System.Linq;

namespace DaltaFen.Foundation.Common.Infrastructure.NetworkIndicator
{
    public class PingResult
    {
        private readonly IList<int> pings = new List<int>();

        public IEnumerable<int> PingTimeouts
        {
            get { return pings; }
        }

        public int TransmitedPackets
        {
            get
            {
                return pings.Where(x => x != -1).Count();
            }
        }

        public int SentPackets
        {
            get { return pings.Count; }
        }

        public void AddPingResult(int result)
        {
            pings.Add(result);
        }
    }
}
