/*
 * Loggable action with a source and message set at construction; unlike SystemAction, Source has a
 * public setter and can be changed afterwards.
 */
namespace DaltaFen.Facet.AdapterInterface.ActionLogging
{
    using System;

    public class UserAction : ILoggableAction
    {
        public string Source
        {
            get;
            set;
        }

        public string Message
        {
            get; 
            private set;
        }

        /// <summary>
        /// Takes sourceType.Name, the simple type name without namespace, as the source.
        /// </summary>
        public UserAction(Type sourceType, string message)
            : this(sourceType.Name, message)
        {
        }

        public UserAction(string source, string message)
        {
            this.Source = source;
            this.Message = message;
        }
    }
}
