/*
 * Minimal backend contract that LoggerWrapper adapts into the fuller ILog surface.
 */
using System;

namespace LoggingFoundation
{
    public interface ILogger
    {
        void Log(LogLevel level, object message);

        void Log(LogLevel level, object message, Exception ex);

        bool IsEnabled(LogLevel level);
    }
}
