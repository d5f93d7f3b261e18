/*
 * Immutable model listing the versions of one branch, together with the ids and names of the
 * branch and its project. Private setters mean every value comes from the constructor, and the
 * versions sequence is stored as passed, not copied.
 */
using System.Collections.Generic;

namespace DependDB.Web.Models
{
    public class ProjectVersionListViewModel
    {
        public int ProjectId { get; private set; }
        public string ProjectName { get; private set; }
        public int BranchId { get; private set; }
        public string BranchName { get; private set; }
        public IEnumerable<ProjectVersionViewModel> Versions { get; private set; }

        public ProjectVersionListViewModel(int projectId, string projectName, int branchId, string branchName, IEnumerable<ProjectVersionViewModel> versions)
        {
            ProjectId = projectId;
            ProjectName = projectName;
            BranchId = branchId;
            BranchName = branchName;
            Versions = versions;
        }
    }
}
