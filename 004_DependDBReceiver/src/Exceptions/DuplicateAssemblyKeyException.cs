/*
 * Exception type that carries the second Assembly and a message, both handed unchanged to the
 * AssemblyException base.
 */
using System;
using System.Runtime.Serialization;
using DependDB.Xml;

namespace DependDB.Receiver.Exceptions
{
    public class DuplicateAssemblyKeyException : AssemblyException
    {
        /// <summary>
        /// Serialization constructor, used by the runtime when it rebuilds the exception from
        /// serialized data.
        /// </summary>
        protected DuplicateAssemblyKeyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public DuplicateAssemblyKeyException(Assembly secondAssembly, String message)
            : base(secondAssembly, message)
        {
        }
    }
}
