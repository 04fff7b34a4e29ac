/*
 * Loggable action for a screen being shown or hidden; the message is built from the state flag and
 * the screen name at construction.
 */
namespace DaltaFen.Facet.AdapterInterface.ActionLogging
{
    using System;

    public class ScreenAction : ILoggableAction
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
        /// Uses the type's simple Name, without namespace, as the source.
        /// </summary>
        public ScreenAction(Type sourceType, string screenName, bool state)
            : this(sourceType.Name, screenName, state)
        {
        }

        public ScreenAction(string source, string screenName, bool state)
        {
            this.Source = source;

            // Example: state true and screenName "Main" give the message "Показан экран [Main]";
            // state false puts the other word first instead.
            var msg = state ? "Показан" : "Скрыт";

            this.Message = string.Format("{0} экран [{1}]", msg, screenName);
        }
    }
}
