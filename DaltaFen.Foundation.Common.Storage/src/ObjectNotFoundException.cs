/*
 * Thrown when an id is not found, or, in the XML storages, when it has been removed. The protected
 * constructor supports runtime serialization of the exception.
 */
using System;
using System.Runtime.Serialization;

namespace DaltaFen.Foundation.Common.Storage
{
    [Serializable]
    public class ObjectNotFoundException : Exception
    {
        public ObjectNotFoundException() { }

        public ObjectNotFoundException(string message) : base(message) { }

        public ObjectNotFoundException(string message, Exception inner) : base(message, inner) { }

        protected ObjectNotFoundException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }
    }
}
