/*
 * Defines an exception for settings-loading failures with the usual constructor set.
 */
using System;
using System.Runtime.Serialization;

namespace DaltaFen.Foundation.Common.Infrastructure.ApplicationBootstrapping
{
    [Serializable]
    public class SettingsLoadException : Exception
    {
        public SettingsLoadException() 
        {
        }
        public SettingsLoadException(string message) : base(message) 
        {
        }
        public SettingsLoadException(string message, Exception inner) : base(message, inner) 
        {
        }
        /// <summary>
        /// Serialization constructor that lets a [Serializable] exception be rebuilt from
        /// SerializationInfo.
        /// </summary>
        protected SettingsLoadException(
        SerializationInfo info,
        StreamingContext context) : base(info, context) 
        {
        }
    }
}
