/*
 * Exception type for a keyboard layout that cannot be found, with the standard constructor set,
 * including the serialization constructor that [Serializable] needs.
 */
using System;
using System.Runtime.Serialization;

namespace DaltaFen.Facet.Shared.Controls.Keyboard
{
    [Serializable]
    public class LayoutNotFoundException : Exception
    {
        public LayoutNotFoundException() { }
        public LayoutNotFoundException(string message) : base(message) { }
        public LayoutNotFoundException(string message, Exception inner) : base(message, inner) { }
        protected LayoutNotFoundException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) { }
    }
}
