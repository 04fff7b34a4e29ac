/*
 * Internal exception type. The card acceptor controller catches it to report a reply as
 * InvalidResponse; its constructors only forward to the base class.
 */
using System;

namespace DaltaFen.ObveFen.Core.CardAcceptor
{
	class InvalidResponseException : Exception
	{
		public InvalidResponseException()
		{
		}

		public InvalidResponseException(string message) : base(message)
		{
		}

		public InvalidResponseException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
