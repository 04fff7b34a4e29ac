/*
 * Thrown by DateManager.Next when no date meets the constraint within MaxIterationsCount steps;
 * the constructors follow the usual exception pattern.
 */
using System;
using System.Runtime.Serialization;

namespace DaltaFen.Foundation.EventScheduler20
{
    [Serializable]
    public class NextDateCalculationException : Exception
    {        
        public NextDateCalculationException()
        {   
        }
        
        public NextDateCalculationException(string message)
            : base(message)
        {   
        }
        
        public NextDateCalculationException(string message, Exception inner)
            : base (message, inner)
        {    
        }
        
        /// <summary>
        /// Used when the exception is deserialized, together with the Serializable attribute.
        /// </summary>
        protected NextDateCalculationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
