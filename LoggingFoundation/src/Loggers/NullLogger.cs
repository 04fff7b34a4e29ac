/*
 * Singleton ILogger that writes nothing and reports every level disabled; LogManager starts with
 * its Provider, so loggers obtained before SetLoggerFactory stay silent.
 */
using System;

namespace LoggingFoundation.Loggers
{
    [Serializable]
    public sealed class NullLogger : ILogger
    {
        public static readonly ILogger Instance = new NullLogger();
        public static readonly ILogFactory Provider = new LambdaLogProvider(s => NullLogger.Instance);

        /// <summary>
        /// Private so that Instance stays the only object.
        /// </summary>
        private NullLogger()
        {
        }

        void ILogger.Log(LogLevel level, object message)
        {
        }

        void ILogger.Log(LogLevel level, object message, Exception ex)
        {
        }

        bool ILogger.IsEnabled(LogLevel level)
        {
            return false;
        }
    }
}
