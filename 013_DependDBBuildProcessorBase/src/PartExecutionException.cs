/*
 * An exception for failures while a part runs, whose message names the failing report generator or
 * sender, or gives any part's type, name and detail.
 */
using System;
using DependDB.BuildProcessor.Base.ReportGenerators;
using DependDB.BuildProcessor.Base.Senders;

namespace DependDB.BuildProcessor.Base
{
    public class PartExecutionException : Exception
    {
        public PartExecutionException(IReportGenerator reportGenerator, Exception innerException = null)
            : base(string.Format("Error while executing reportGenerator '{0}'", reportGenerator.Name), innerException)
        {
        }

        public PartExecutionException(ISender sender, Exception innerException = null)
            : base(string.Format("Error while executing sender '{0}'", sender.Name), innerException)
        {
        }

        /// <summary>
        /// For example, type "Sender", name "ftp" and message "timeout" give "Error while executing
        /// Sender 'ftp': timeout"; this overload takes no inner exception.
        /// </summary>
        public PartExecutionException(IPart part, string message)
            : base(string.Format("Error while executing {0} '{1}': {2}", part.Type, part.Name, message))
        {
        }
    }
}
