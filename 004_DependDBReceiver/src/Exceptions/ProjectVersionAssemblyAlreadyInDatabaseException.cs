using System;
using System.Runtime.Serialization;
using DependDB.Database.Entities;

namespace DependDB.Receiver.Exceptions
{
    /// <summary>
    /// The assembly is already linked to the project version being imported, i.e. it is claimed
    /// twice in one package.
    /// </summary>
    public class ProjectVersionAssemblyAlreadyInDatabaseException : DatabaseInserterException
    {
        protected ProjectVersionAssemblyAlreadyInDatabaseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public ProjectVersionAssemblyAlreadyInDatabaseException(ProjectVersionAssemblyEntity projectVersionAssembly)
            : base(String.Format("The assembly '{0}' (version '{1}') is already linked to this project version.",
                                 projectVersionAssembly.Assembly.Name, projectVersionAssembly.Assembly.Version))
        {
        }
    }
}
