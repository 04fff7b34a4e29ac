/*
 * Exception raised when a class design rule is broken. It has the four usual exception
 * constructors, including the protected one that restores an instance from serialization data.
 */
using System;
using System.Runtime.Serialization;

namespace DaltaFen.Foundation.Common.ClassDesigne
{
	[Serializable]
	public class ClassDesigneViolationException : Exception
	{
		public ClassDesigneViolationException() {}
		public ClassDesigneViolationException(string message) : base(message) {}
		public ClassDesigneViolationException(string message, Exception inner) : base(message, inner) {}
		protected ClassDesigneViolationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
