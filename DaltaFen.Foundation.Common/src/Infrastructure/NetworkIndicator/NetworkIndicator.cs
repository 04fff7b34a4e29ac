/*
 * Samples network reachability on a background thread. Each round sends one ping with the
 * configured host, packet size and timeout, feeds the result to the signal-level strategy, then
 * sleeps for SamplingTime. Any exception from the ping is reported to the strategy as network
 * down, so the loop keeps running. IsNetworkAvailable only asks the strategy, so its answer
 * depends on how the strategy weighs the samples.
 */
using System;
using System.Threading;

namespace DaltaFen.Foundation.Common.Infrastructure.NetworkIndicator
{
    public class NetworkIndicator : INetworkIndicator
    {
        private readonly NetworkIndicatorSettings config;
        private readonly IPing ping;
        private readonly ISignalLevelCalculationStrategy signalLevelCalculator;
        private Thread thread;

        public NetworkIndicator(NetworkIndicatorSettings config, IPing ping, ISignalLevelCalculationStrategy signalLevelCalculator)
        {
            this.config = config;
            this.ping = ping;
            this.signalLevelCalculator = signalLevelCalculator;
        }

        public void Start()
        {
            // IsBackground lets the process exit without Stop being called.
            thread = new Thread((x) => { TestConnection(); }) { IsBackground = true };
            thread.Start();
        }

        public void Stop()
        {
            // Stop throws unless Start has run since the last Stop.
            if (thread == null)
            {
                throw new InvalidOperationException("Network indicator is not started");
            }

            // The abort can land mid-ping or mid-sleep. Clearing the reference afterwards lets a
            // later Start create a fresh thread.
            thread.Abort();
            thread = null;
        }

        private void TestConnection()
        {
            while(true)
            {
                try
                {
                    // One packet per sample, so each PingResult passed on holds a single entry.
                    int pingCount = 1;

                    var result = ping.PingHost(config.HostName, config.PacketSize, pingCount,
                                               config.SocketTimeout);

                    signalLevelCalculator.AddPingResult(result);
                }
                catch (NetworkException)
                {
                    signalLevelCalculator.OnNetworkDown();
                }
                catch (Exception)
                {
                    signalLevelCalculator.OnNetworkDown();
                }

                Thread.Sleep(config.SamplingTime);
            }
        }

        public bool IsNetworkAvailable()
        {
            return signalLevelCalculator.IsNetworkAvailable();
        }
    }
}
