/*
 * Adapts one log4net logger object, held untyped, to ILogger by forwarding each call and its level
 * to the shared MethodMap, which makes the reflected call; the wrapper holds no other state.
 */
using System;

namespace LoggingFoundation.Adapters.Log4Net
{
    internal class Log4NetLogger : ILogger
    {
        private readonly MethodMap methodMap;
        private readonly object log;

        public Log4NetLogger(MethodMap methodMap, object log)
        {
            this.methodMap = methodMap;
            this.log = log;
        }

        public void Log(LogLevel level, object message)
        {
            methodMap.Log(log, level, message);
        }

        public void Log(LogLevel level, object message, Exception ex)
        {
            methodMap.Log(log, level, message, ex);
        }

        public bool IsEnabled(LogLevel level)
        {
            return methodMap.IsEnabled(log, level);
        }
    }
}
