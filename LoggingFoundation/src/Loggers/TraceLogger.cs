/*
 * Named ILogger that writes each entry to System.Diagnostics.Trace with its name as category,
 * flushes after every entry, and reports all levels enabled.
 */
using System;
using System.Diagnostics;

namespace LoggingFoundation.Loggers
{
    [Serializable]
    public sealed class TraceLogger : ILogger
    {
        private readonly string _logName;
        public static readonly ILogger Instance = new TraceLogger(string.Empty);
        public static readonly ILogFactory Provider = new LambdaLogProvider(s => new TraceLogger(s));

        public TraceLogger(string logName)
        {
            _logName = logName;
        }

        void ILogger.Log(LogLevel level, object message)
        {
            // The level prints by enum name, e.g. Warn with "disk low" gives "[Warn] disk low"; a
            // null message leaves just "[Warn] ".
            Trace.WriteLine("[" + level + "] " + message, _logName);
            Trace.Flush();
        }

        void ILogger.Log(LogLevel level, object message, Exception ex)
        {
            Trace.WriteLine("[" + level + "] " + message, _logName);
            // The exception goes on a second line with the same level prefix.
            Trace.WriteLine("[" + level + "] " + ex, _logName);
            Trace.Flush();
        }

        bool ILogger.IsEnabled(LogLevel level)
        {
            return true;
        }
    }
}
