/*
 * Error tied to one dependency part; ElementName is the label DependencyPartExceptionFormatter
 * prints in place of the part's type name, and the protected constructor serves deserialization.
 */
using System;
using System.Runtime.Serialization;
using DependDB.Xml;

namespace DependDB.Receiver.Exceptions
{
	public class DependencyPartException : ElementException<DependencyPart>
	{
		protected DependencyPartException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public DependencyPartException(DependencyPart element, string elementName, string message, Exception innerException = null) : base(element, message, innerException)
		{
			ElementName = elementName;
		}

		public string ElementName { get; private set; }
	}
}
