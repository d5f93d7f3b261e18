/*
 * Reports a Dependency rejected for linking a code element to itself, handing the dependency and a
 * fixed message to DependencyException; the protected constructor rebuilds it from serialization
 * data.
 */
using System;
using System.Runtime.Serialization;
using DependDB.Xml;

namespace DependDB.Receiver.Exceptions
{
    /// <summary>
    /// A dependent part is the referenced part itself.
    /// </summary>
    public class DependencyBetweenSameCodeElementException : DependencyException
    {
        protected DependencyBetweenSameCodeElementException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public DependencyBetweenSameCodeElementException(Dependency element)
            : base(element, "A dependency between the same code element is not allowed: ")
        {
        }
    }
}
