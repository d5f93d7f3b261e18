/*
 * Error tied to one XML assembly element, which AssemblyExceptionFormatter serializes into the
 * report; the protected constructor serves deserialization.
 */
using System;
using System.Runtime.Serialization;
using DependDB.Xml;

namespace DependDB.Receiver.Exceptions
{
	public class AssemblyException : ElementException<Assembly>
	{
		protected AssemblyException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public AssemblyException(Assembly assembly, string message, Exception innerException = null) : base(assembly, message, innerException)
		{
		}
	}
}
