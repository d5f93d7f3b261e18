using System;
using System.Runtime.Serialization;
using DependDB.Xml;

namespace DependDB.Receiver.Exceptions
{
    /// <summary>
    /// The same dependent part occurs twice in one dependency.
    /// </summary>
    public class DuplicateDependentException : DependencyPartException
    {
        protected DuplicateDependentException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public DuplicateDependentException(TypedDependencyPart element, String message)
            : base(element, "Dependent", message)
        {
        }
    }
}
