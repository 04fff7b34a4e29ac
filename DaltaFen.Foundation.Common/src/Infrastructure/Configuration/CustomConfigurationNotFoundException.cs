/*
 * Exception that signals a requested configuration section is absent. ConfigurationFetcher throws
 * it with the section name as the message.
 */
using System;
using System.Runtime.Serialization;

namespace DaltaFen.Foundation.Common.Infrastructure.Configuration
{
    /// <summary>
    /// Исключитительная ситуация, которая сообщает, что секция конфигурации не найдена
    /// </summary>
    [Serializable]
    public class CustomConfigurationNotFoundException : Exception
    {
        public CustomConfigurationNotFoundException() { }
        public CustomConfigurationNotFoundException(string message) : base(message) { }
        public CustomConfigurationNotFoundException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// This constructor lets the runtime rebuild the exception when it is deserialized, as the
        /// Serializable attribute requires.
        /// </summary>
        protected CustomConfigurationNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
