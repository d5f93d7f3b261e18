/*
 * Immutable model listing one project's branches together with that project's id and name; the
 * constructor sets all three once and stores the branch sequence as passed.
 */
using System.Collections.Generic;

namespace DependDB.Web.Models
{
    public class ProjectBranchListViewModel
    {
        public int ProjectId { get; private set; }
        public string ProjectName { get; private set; }
        public IEnumerable<ProjectBranchViewModel> Branches { get; private set; }

        public ProjectBranchListViewModel(int projectId, string projectName, IEnumerable<ProjectBranchViewModel> branches)
        {
            ProjectId = projectId;
            ProjectName = projectName;
            Branches = branches;
        }
    }
}
