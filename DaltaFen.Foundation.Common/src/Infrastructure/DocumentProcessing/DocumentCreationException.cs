/*
 * Exception that DocumentLoader throws when a template file exists but cannot be read. The inner
 * exception holds the cause.
 */
using System;
using System.Runtime.Serialization;

namespace DaltaFen.Foundation.Common.Infrastructure.DocumentProcessing
{
    /// <summary>
    /// Исключение при создании документа
    /// </summary>
    [Serializable]
    public class DocumentCreationException : Exception
    {
        public DocumentCreationException() { }
        public DocumentCreationException(string message) : base(message) { }
        public DocumentCreationException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// This constructor lets the runtime rebuild the exception when it is deserialized, as the
        /// Serializable attribute requires.
        /// </summary>
        protected DocumentCreationException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
