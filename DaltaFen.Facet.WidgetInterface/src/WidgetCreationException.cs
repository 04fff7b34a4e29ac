/*
 * ApplicationException subtype for widget creation failures, with the usual empty, message and
 * message-plus-inner-exception constructors.
 */
using System;

namespace DaltaFen.Facet.WidgetInterface
{
    public class WidgetCreationException : ApplicationException
    {
        public WidgetCreationException()
        {
        }

        public WidgetCreationException(string message) : base(message)
        {
        }

        public WidgetCreationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
