/*
 * Binds a reflection delegate for each of the five levels Debug through Fatal: a message-only log
 * call, a message-plus-exception call, and an Is…Enabled property read. The constructor fills all
 * three dictionaries. If any member is missing from the type, it throws
 * Log4NetLoggerConfigurationException, so a built map is complete for those levels. The public Log
 * and IsEnabled methods take the untyped log4net logger as the target and look up the level. Log
 * ignores any other level, and IsEnabled reports it as disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LoggingFoundation.Adapters.Log4Net
{
    internal class MethodMap
    {
        public MethodMap(Type type)
        {
            // isEnabledMap has no field initializer, so BuildIsEnabledMap must run here; without
            // it, IsEnabled would hit a null dictionary.
            BuildLogMessageMap(type);
            BuildLogMessageWithExceptionMap(type);
            BuildIsEnabledMap(type);
        }

        private void BuildLogMessageWithExceptionMap(Type type)
        {
            logMessageWithExceptionMap[LogLevel.Debug] = GetLogMessageWithException(type, "Debug");
            logMessageWithExceptionMap[LogLevel.Info] = GetLogMessageWithException(type, "Info");
            logMessageWithExceptionMap[LogLevel.Warn] = GetLogMessageWithException(type, "Warn");
            logMessageWithExceptionMap[LogLevel.Error] = GetLogMessageWithException(type, "Error");
            logMessageWithExceptionMap[LogLevel.Fatal] = GetLogMessageWithException(type, "Fatal");
        }

        private static Action<object, object, Exception> GetLogMessageWithException(Type type, string methodName)
        {
            // Requires the exact (object, Exception) overload, for example Warn(object, Exception)
            // for "Warn"; the returned delegate calls it by reflection on whatever target it
            // receives.
            var method = type.GetMethod(methodName, new [] { typeof (object), typeof(Exception) });
            if (method == null)
            {
                throw new Log4NetLoggerConfigurationException("Could not get method ["+methodName+"] from type [" + type.FullName + "]");
            }
            return (x,message,exc) => method.Invoke(x, new[] { message, exc });
        }

        private void BuildLogMessageMap(Type type)
        {
            // Replaces the dictionary from the field initializer, so the map starts empty before
            // the five levels are bound.
            logMessageMap = new Dictionary<LogLevel, Action<object, object>>();
            logMessageMap[LogLevel.Debug] = GetLogMessage(type, "Debug");
            logMessageMap[LogLevel.Info] = GetLogMessage(type, "Info");
            logMessageMap[LogLevel.Warn] = GetLogMessage(type, "Warn");
            logMessageMap[LogLevel.Error] = GetLogMessage(type, "Error");
            logMessageMap[LogLevel.Fatal] = GetLogMessage(type, "Fatal");
        }

        private static Action<object, object> GetLogMessage(Type type, string methodName)
        {
            var method = type.GetMethod(methodName, new[] {typeof (object)});
            if (method == null)
            {
                throw new Log4NetLoggerConfigurationException("Could not get method [" + methodName + "] from type [" +
                                                              type.FullName + "]");
            }
            return (x, message) => method.Invoke(x, new[] {message});
        }

        private void BuildIsEnabledMap(Type type)
        {
            isEnabledMap = new Dictionary<LogLevel, Func<object, bool>>();
            isEnabledMap[LogLevel.Debug] = GetIsEnabled(type, "IsDebugEnabled");
            isEnabledMap[LogLevel.Info] = GetIsEnabled(type, "IsInfoEnabled");
            isEnabledMap[LogLevel.Warn] = GetIsEnabled(type, "IsWarnEnabled");
            isEnabledMap[LogLevel.Error] = GetIsEnabled(type, "IsErrorEnabled");
            isEnabledMap[LogLevel.Fatal] = GetIsEnabled(type, "IsFatalEnabled");
        }

        private static Func<object, bool> GetIsEnabled(Type type, string propertyName)
        {
            // Passing a return type matches only a bool property of that name, for example
            // IsDebugEnabled for Debug.
            var property = type.GetProperty(propertyName, typeof (bool));
            if (property == null)
            {
                throw new Log4NetLoggerConfigurationException("Could not get property [" + propertyName + "] from type [" + type.FullName + "]");
            }
            return x => (bool)property.GetValue(x, null);
        }

        private Dictionary<LogLevel, Func<object,bool>> isEnabledMap;
        private Dictionary<LogLevel, Action<object, object>> logMessageMap = new Dictionary<LogLevel, Action<object, object>>();
        private Dictionary<LogLevel, Action<object, object, Exception>> logMessageWithExceptionMap = new Dictionary<LogLevel, Action<object, object, Exception>>();

        public void Log(object target, LogLevel level, object message)
        {
            Action<object, object> action;
            // A level without an entry is dropped silently; with all five levels bound, that
            // happens for any LogLevel value outside Debug through Fatal.
            if (!logMessageMap.TryGetValue(level, out action)) return;
            action.Invoke(target, message);
        }

        public void Log(object target, LogLevel level, object message, Exception exc)
        {
            Action < object, object, Exception> action;
            if(!logMessageWithExceptionMap.TryGetValue(level, out action)) return;
            action.Invoke(target, message, exc);
        }

        public bool IsEnabled(object target, LogLevel level)
        {
            Func<object, bool> func;
            // An unbound level reads as disabled, so callers that check IsEnabled first skip the
            // message.
            if (!isEnabledMap.TryGetValue(level, out func)) return false;
            return func.Invoke(target);
        }
    }
}
