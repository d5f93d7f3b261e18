/*
 * Exception type that builds its own message from an XML Assembly's name and version and a
 * ProjectEntity's name, then hands only that text to DatabaseInserterException.
 */
using System;
using System.Runtime.Serialization;
using DependDB.Database.Entities;
using DependDB.Xml;

namespace DependDB.Receiver.Exceptions
{
    public class ReferencedAssemblyMissingException : DatabaseInserterException
    {
        protected ReferencedAssemblyMissingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// A null assembly or project throws NullReferenceException while the message is formatted,
        /// before the base constructor runs; for name Core, version 1.2 and project App the text
        /// starts "The assembly 'Core' (version '1.2')".
        /// </summary>
        public ReferencedAssemblyMissingException(Assembly assembly, ProjectEntity project)
            : base(String.Format("The assembly '{0}' (version '{1}') was not already in the database but a owner project could be found ('{2}'). " +
                                 "It looks like someone forgot to import the referenced assembly into DependDB.", assembly.name, assembly.version, project.Name))
        {
        }
    }
}
