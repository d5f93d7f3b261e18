using System;
using System.Runtime.Serialization;

namespace DependDB.Receiver.Exceptions
{
	/// <summary>
	/// Base of the errors about one element of a DependencyPackage; the exception formatters show
	/// the element next to the message.
	/// </summary>
	public class ElementException<T> : Exception
	{
		protected ElementException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public ElementException(T element, string message, Exception innerException) : base(message, innerException)
		{
			Element = element;
		}

		public T Element { get; private set; }
	}
}
