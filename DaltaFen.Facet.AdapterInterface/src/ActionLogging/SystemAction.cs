/*
 * Loggable action whose source and message are supplied by the caller and fixed at construction.
 */
namespace DaltaFen.Facet.AdapterInterface.ActionLogging
{
    using System;

    public class SystemAction : ILoggableAction
    {
        public string Source
        {
            get;
            private set;
        }

        public string Message
        {
            get; 
            private set;
        }

        /// <summary>
        /// The source is sourceType.Name, so two types with the same simple name in different
        /// namespaces log the same source.
        /// </summary>
        public SystemAction(Type sourceType, string message)
            : this(sourceType.Name, message)
        {
        }

        public SystemAction(string source, string message)
        {
            this.Source = source;
            this.Message = message;
        }
    }
}
