/*
 * Exception type for server input/output failures, with the usual empty, message and
 * message-plus-inner constructors that pass straight to Exception.
 */
using System;

namespace DaltaFen.ObveFen.Core.Controller
{
    [Serializable]
    public class ServerIOException : Exception
    {
        public ServerIOException()
        {
        }

        public ServerIOException(string message)
            : base(message)
        {

        }

        public ServerIOException(string message, System.Exception inner)
            : base(message, inner)
        {
        }
    }
}
