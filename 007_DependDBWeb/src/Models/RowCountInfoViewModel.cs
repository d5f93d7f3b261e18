/*
 * Holds the selected project, branch and version ids and the lists to choose them from. It also
 * carries row counts at every level, from projects down to dependency parts.
 */
using System.Collections.Generic;

namespace DependDB.Web.Models
{
    public class RowCountInfoViewModel
    {
        public int ProjectId { get; set; }
        public int BranchId { get; set; }
        public int VersionId { get; set; }

        public IEnumerable<ProjectViewModel> Projects { get; set; }
        public IEnumerable<ProjectBranchViewModel> Branches { get; set; }
        public IEnumerable<ProjectVersionViewModel> Versions { get; set; }

        /// <summary>
        /// The counts are long rather than int, so large tables do not overflow.
        /// </summary>
        public long ProjectCount { get; set; }
        public long BranchCount { get; set; }
        public long VersionCount { get; set; }
        public long AssemblyCount { get; set; }
        public long DependencyPartCount { get; set; }
    }
}
