/*
 * Thrown when the log4net assembly, or a type, method or property expected in it, cannot be found
 * by reflection. The protected constructor rebuilds instances during deserialization, matching the
 * Serializable attribute.
 */
using System;
using System.Runtime.Serialization;

namespace LoggingFoundation.Adapters.Log4Net
{
    [Serializable]
    public class Log4NetLoggerConfigurationException : Exception
    {
        public Log4NetLoggerConfigurationException()
        {
        }

        public Log4NetLoggerConfigurationException(string message)
            : base(message)
        {
        }

        public Log4NetLoggerConfigurationException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected Log4NetLoggerConfigurationException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }
}
