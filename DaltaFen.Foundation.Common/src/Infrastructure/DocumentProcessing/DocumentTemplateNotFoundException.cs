/*
 * Exception that DocumentLoader throws when no candidate template path exists. Its message lists
 * every path that was tried.
 */
using System;
using System.Runtime.Serialization;

namespace DaltaFen.Foundation.Common.Infrastructure.DocumentProcessing
{
    /// <summary>
    /// Исключение, когда не был найден шаблон документа.
    /// </summary>
    [Serializable]
    public class DocumentTemplateNotFoundException : Exception
    {
        public DocumentTemplateNotFoundException() { }
        public DocumentTemplateNotFoundException(string message) : base(message) { }
        public DocumentTemplateNotFoundException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// This constructor lets the runtime rebuild the exception when it is deserialized, as the
        /// Serializable attribute requires.
        /// </summary>
        protected DocumentTemplateNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
