/*
 * Exception raised when InterfaceXmlModel.ParseInterfacetXml fails, wrapping the original error;
 * it has the usual message, inner-exception and serialization constructors.
 */
namespace DaltaFen.Facet.AdapterInterface
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class InterfaceFileParsingException : Exception
    {
        public InterfaceFileParsingException()
        {
        }

        public InterfaceFileParsingException(string message) : base(message)
        {
        }

        public InterfaceFileParsingException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Deserialization constructor used when the [Serializable] exception is rebuilt from
        /// SerializationInfo.
        /// </summary>
        protected InterfaceFileParsingException(
            SerializationInfo info,
            StreamingContext context) : 
                    base(info, context)
        {
        }
    }
}
