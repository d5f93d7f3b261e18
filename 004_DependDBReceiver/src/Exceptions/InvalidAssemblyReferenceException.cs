using System;
using System.Runtime.Serialization;
using DependDB.Xml;

namespace DependDB.Receiver.Exceptions
{
    /// <summary>
    /// The assemblyRef of a part names no assembly of the package.
    /// </summary>
    public class InvalidAssemblyReferenceException : DependencyPartException
    {
        protected InvalidAssemblyReferenceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public InvalidAssemblyReferenceException(DependencyPart element, String elementName, String message)
            : base(element, elementName, message)
        {
        }
    }
}
