/*
 * A serializable exception with the standard constructor set, including the protected constructor
 * that rebuilds it from SerializationInfo during deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace DaltaFen.Foundation.Common.Infrastructure.NetworkIndicator
{
	[Serializable]
	public class NetworkException : Exception
	{
		public NetworkException()
		{
		}

		public NetworkException(string message) : base(message)
		{
		}

		public NetworkException(string message, Exception inner) : base(message, inner)
		{
		}

		protected NetworkException(
			SerializationInfo info,
			StreamingContext context)
			: base(info, context) { }
	}
}
