/*
 * Caller-facing logging surface: generic Log and IsEnabled by LogLevel, plus shortcuts for each of
 * the five levels. LoggerWrapper implements it by routing every shortcut back to the generic
 * members of an ILogger.
 */
using System;

namespace LoggingFoundation
{
    public interface ILog
    {
        void Log(LogLevel level, object message);

        void Log(LogLevel level, object message, Exception ex);

        bool IsEnabled(LogLevel level);

        bool IsDebugEnabled();

        void Debug(object message);

        /// <summary>
        /// In LoggerWrapper the format string is filled in with invariant culture before the
        /// message is passed on.
        /// </summary>
        void DebugFormat(string format, params object[] args);

        void Debug(object message, Exception ex);

        bool IsInfoEnabled();

        void Info(object message);

        void InfoFormat(string format, params object[] args);

        void Info(object message, Exception ex);

        bool IsWarnEnabled();

        void Warn(object message);

        void WarnFormat(string format, params object[] args);

        void Warn(object message, Exception ex);

        bool IsErrorEnabled();

        void Error(object message);

        void ErrorFormat(string format, params object[] args);

        void Error(object message, Exception ex);

        bool IsFatalEnabled();

        void Fatal(object message);

        void FatalFormat(string format, params object[] args);

        void Fatal(object message, Exception ex);
    }
}
