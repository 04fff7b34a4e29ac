/*
 * Adapts a minimal ILogger into the full ILog surface. Every level-named method fixes its LogLevel
 * and forwards to Log or IsEnabled, which pass straight to the wrapped logger, so all filtering
 * and output belong to the backend. The Format variants build the message string first, whatever
 * the backend's IsEnabled would report.
 */
using System;
using System.Globalization;

namespace LoggingFoundation
{
    public class LoggerWrapper : ILog
    {
        /// <summary>
        /// Invariant culture keeps formatted numbers and dates the same on every machine, e.g.
        /// {0:N1} with 1234.5 gives 1,234.5.
        /// </summary>
        private static readonly CultureInfo _culture = CultureInfo.InvariantCulture;
        private readonly ILogger log;

        /// <summary>
        /// A null logger is rejected here so every later call can forward without a null check.
        /// </summary>
        public LoggerWrapper(ILogger logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            log = logger;
        }

        public void Log(LogLevel level, object message)
        {
            log.Log(level, message);
        }

        public void Log(LogLevel level, object message, Exception ex)
        {
            log.Log(level, message, ex);
        }

        /// <summary>
        /// Only this member decides enablement; the five Is...Enabled methods each call it with a
        /// fixed level.
        /// </summary>
        public bool IsEnabled(LogLevel level)
        {
            return log.IsEnabled(level);
        }

        public bool IsDebugEnabled()
        {
            return IsEnabled(LogLevel.Debug);
        }

        public void Debug(object message)
        {
            Log(LogLevel.Debug, message);
        }

        /// <summary>
        /// string.Format runs before Log, so its cost is paid, and a null or malformed format
        /// throws, even when Debug is off; callers can guard with IsDebugEnabled first.
        /// </summary>
        public void DebugFormat(string format, params object[] args)
        {
            Log(LogLevel.Debug, string.Format(_culture, format, args));
        }

        /// <summary>
        /// The exception reaches the backend as its own argument, so the backend can render message
        /// and exception separately.
        /// </summary>
        public void Debug(object message, Exception ex)
        {
            Log(LogLevel.Debug, message, ex);
        }

        public bool IsInfoEnabled()
        {
            return IsEnabled(LogLevel.Info);
        }

        public void Info(object message)
        {
            Log(LogLevel.Info, message);
        }

        public void InfoFormat(string format, params object[] args)
        {
            Log(LogLevel.Info, string.Format(_culture, format, args));
        }

        public void Info(object message, Exception ex)
        {
            Log(LogLevel.Info, message, ex);
        }

        public bool IsWarnEnabled()
        {
            return IsEnabled(LogLevel.Warn);
        }

        public void Warn(object message)
        {
            Log(LogLevel.Warn, message);
        }

        public void WarnFormat(string format, params object[] args)
        {
            Log(LogLevel.Warn, string.Format(_culture, format, args));
        }

        public void Warn(object message, Exception ex)
        {
            Log(LogLevel.Warn, message, ex);
        }

        public bool IsErrorEnabled()
        {
            return IsEnabled(LogLevel.Error);
        }

        public void Error(object message)
        {
            Log(LogLevel.Error, message);
        }

        public void ErrorFormat(string format, params object[] args)
        {
            Log(LogLevel.Error, string.Format(_culture, format, args));
        }

        public void Error(object message, Exception ex)
        {
            Log(LogLevel.Error, message, ex);
        }

        public bool IsFatalEnabled()
        {
            return IsEnabled(LogLevel.Fatal);
        }

        public void Fatal(object message)
        {
            Log(LogLevel.Fatal, message);
        }

        public void FatalFormat(string format, params object[] args)
        {
            Log(LogLevel.Fatal, string.Format(_culture, format, args));
        }

        public void Fatal(object message, Exception ex)
        {
            Log(LogLevel.Fatal, message, ex);
        }
    }
}
