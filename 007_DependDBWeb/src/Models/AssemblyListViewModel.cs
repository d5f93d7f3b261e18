/*
 * Immutable model of one project version's assemblies, together with the ids and names of its
 * project, branch and version; the private setters mean the constructor fixes every value.
 */
using System.Collections.Generic;

namespace DependDB.Web.Models
{
    public class AssemblyListViewModel
    {
        public int ProjectId { get; private set; }
        public string ProjectName { get; private set; }
        public int BranchId { get; private set; }
        public string BranchName { get; private set; }
        public int VersionId { get; private set; }
        public string Version { get; private set; }
        /// <summary>
        /// Stores the sequence reference as given, so a lazy query runs only when the sequence is
        /// enumerated.
        /// </summary>
        public IEnumerable<AssemblyViewModel> Assemblies { get; private set; }

        public AssemblyListViewModel(int projectId, string projectName, int branchId, string branchName, int versionId, string version, IEnumerable<AssemblyViewModel> assemblies)
        {
            ProjectId = projectId;
            ProjectName = projectName;
            BranchId = branchId;
            BranchName = branchName;
            VersionId = versionId;
            Version = version;
            Assemblies = assemblies;
        }
    }
}
