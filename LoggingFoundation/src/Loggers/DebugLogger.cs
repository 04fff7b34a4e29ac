/*
 * Named ILogger whose Provider builds a fresh instance for each requested name, while Instance is
 * one shared object with an empty name.
 */
using System;

namespace LoggingFoundation.Loggers
{
    [Serializable]
    public sealed class DebugLogger : ILogger
    {
        private readonly string logName;

        public static readonly ILogger Instance = new DebugLogger(string.Empty);
        public static readonly ILogFactory Provider = new LambdaLogProvider(s => new DebugLogger(s));

        /// <summary>
        /// The name is kept as given; null is not rejected.
        /// </summary>
        public DebugLogger(string logName)
        {
            this.logName = logName;
        }

        void ILogger.Log(LogLevel level, object message)
        {
        }

        void ILogger.Log(LogLevel level, object message, Exception ex)
        {
        }

        bool ILogger.IsEnabled(LogLevel level)
        {
            return true;
        }
    }
}
