/*
 * Internal exception type. The card acceptor controller catches it to report a reply as
 * UnexpectedResponse; its constructors only forward to the base class.
 */
using System;

namespace DaltaFen.ObveFen.Core.CardAcceptor
{
	class UnexpectedResponseException : Exception
	{
		public UnexpectedResponseException()
		{
		}

		public UnexpectedResponseException(string message) : base(message)
		{
		}

		public UnexpectedResponseException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
