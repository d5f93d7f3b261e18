/*
 * Exception type that hands a Dependency element and a message straight to the DependencyException
 * base, adding no state of its own.
 */
using System;
using System.Runtime.Serialization;
using DependDB.Xml;

namespace DependDB.Receiver.Exceptions
{
    public class DuplicateReferencedException : DependencyException
    {
        /// <summary>
        /// Used by the serialization runtime to rebuild the exception.
        /// </summary>
        protected DuplicateReferencedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public DuplicateReferencedException(Dependency element, String message)
            : base(element, message)
        {
        }
    }
}
