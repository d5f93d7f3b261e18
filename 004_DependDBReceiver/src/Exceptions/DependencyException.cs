/*
 * Error tied to one XML dependency element, which DependencyExceptionFormatter serializes into the
 * report; the protected constructor serves deserialization.
 */
using System;
using System.Runtime.Serialization;
using DependDB.Xml;

namespace DependDB.Receiver.Exceptions
{
	public class DependencyException : ElementException<Dependency>
	{
		protected DependencyException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public DependencyException(Dependency element, string message, Exception innerException = null) : base(element, message, innerException)
		{
		}
	}
}
