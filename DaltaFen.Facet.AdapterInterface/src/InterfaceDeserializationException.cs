/*
 * Exception type for interface deserialization errors, with the standard message, inner-exception
 * and serialization constructors.
 */
namespace DaltaFen.Facet.AdapterInterface
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class InterfaceDeserializationException : Exception
    {
        public InterfaceDeserializationException()
        {
        }

        public InterfaceDeserializationException(string message) : base(message)
        {
        }

        public InterfaceDeserializationException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Required for a [Serializable] exception, so it can be rebuilt from SerializationInfo,
        /// for example when it crosses an AppDomain boundary.
        /// </summary>
        protected InterfaceDeserializationException(
            SerializationInfo info, 
            StreamingContext context) : 
                    base(info, context)
        {
        }
    }
}
