/*
 * Exception type that forwards a DependencyPart, a separate element name and a message to the
 * DependencyPartException base unchanged.
 */
using System;
using System.Runtime.Serialization;
using DependDB.Xml;

namespace DependDB.Receiver.Exceptions
{
    public class InvalidDependencyTypeException : DependencyPartException
    {
        /// <summary>
        /// Serialization constructor, called by the runtime when the exception is deserialized.
        /// </summary>
        protected InvalidDependencyTypeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public InvalidDependencyTypeException(DependencyPart element, String elementName, String message)
            : base(element, elementName, message)
        {
        }
    }
}
