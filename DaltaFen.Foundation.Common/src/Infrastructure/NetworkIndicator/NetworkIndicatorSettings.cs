/*
 * Holds the network indicator's configuration. Only PacketSize is validated: it rejects values
 * outside 0 to 65500 bytes with ArgumentOutOfRangeException.
 */
using System;

namespace DaltaFen.Foundation.Common.Infrastructure.NetworkIndicator
{
    public class NetworkIndicatorSettings
    {
        private const int BufferMaxSize = 65500;
        private const int BufferMinSize = 0;

        private int packetSize;

        public string HostName { get; set; }
        /// <summary>
        /// This is passed as the ping timeout, which sets the socket send and receive timeouts in
        /// milliseconds.
        /// </summary>
        public int SocketTimeout { get; set; }
        /// <summary>
        /// The number of milliseconds Thread.Sleep waits between samples.
        /// </summary>
        public int SamplingTime { get; set; }
        public int PacketSize
        {
            get
            {
                return packetSize;
            }
            set
            {
                // The bounds are inclusive: 0 and 65500 are accepted, while 65501 or -1 throws.
                if(value < BufferMinSize || value > BufferMaxSize)
                {
                    throw new ArgumentOutOfRangeException("PacketSize", value,
                                                          "Допустимыми являются пакеты длиной от " + BufferMinSize +
                                                          " до " + BufferMaxSize + " байт");
                }

                packetSize = value;
            }
        }
        public int MaxFailingPackets { get; set; }
    }
}
