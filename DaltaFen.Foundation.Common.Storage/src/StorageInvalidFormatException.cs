/*
 * Exception type carrying a message and an optional inner exception, with a protected constructor
 * for runtime serialization, meant for storage content in an unexpected format.
 */
using System;
using System.Runtime.Serialization;

namespace DaltaFen.Foundation.Common.Storage
{
    public class StorageInvalidFormatException : Exception
    {
        public StorageInvalidFormatException() { }
        public StorageInvalidFormatException(string message) : base(message) { }
        public StorageInvalidFormatException(string message, Exception inner) : base(message, inner) { }
        protected StorageInvalidFormatException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }
    }
}
