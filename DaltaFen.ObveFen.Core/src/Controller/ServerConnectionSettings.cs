/*
 * Holds the payment server's address and port, the three timeouts and the connection mode used to
 * talk to it. The constructor fills in defaults for the timeouts and the connection flag, and
 * leaves the port at 0 and the address at null until they are set.
 */
using DaltaFen.ObveFen.Core.Controller;
using DaltaFen.ObveFen.Core.Protocol;
using DaltaFen.ObveFen.Core.Protocol.Constants;
using DaltaFen.ObveFen.Core.Protocol.PdsFormatter;

namespace DaltaFen.ObveFen.Core.Controller
{
    public class ServerConnectionSettings
    {
        /// <summary>
        /// These defaults are read only by the constructor, so changing them does not affect
        /// instances that already exist.
        /// </summary>
        private static readonly int DefaultReinitializeTimeout = 5000;
        private static readonly int DefaultSendMessageTimeout = 5000;
        private static readonly int DefaultReceiveMessageTimeout = 30000;

        public ServerConnectionSettings()
        {
            WaitReinitializeTimeout = DefaultReinitializeTimeout;
            SendMessageTimeout = DefaultSendMessageTimeout;
            ReceiveMessageTimeout = DefaultReceiveMessageTimeout;
            PermanentConnection = true;
        }
        public int PaymentServerPort { get; set; }
        public string PaymentServerAddress { get; set; }
        public int SendMessageTimeout { get; set; }
        public int ReceiveMessageTimeout { get; set; }
        public int WaitReinitializeTimeout { get; set; }
        public bool PermanentConnection { get; set; }
    }
}
