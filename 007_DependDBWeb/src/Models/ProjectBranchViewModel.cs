using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace DependDB.Web.Models
{
    public class ProjectBranchViewModel : IViewModel, IValidatableObject
    {
        public int Id { get; set; }
        public int ProjectId { get; set; }

        [Required(ErrorMessage = "The Branch Name is required.")]
        public string Name { get; set; }

        public int VersionCount { get; set; }
        public bool CanBeDeleted { get; set; }

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // Runs a database query on every validation; the branch itself (same Id) is no
            // duplicate, so saving a branch under its current name passes.
            if (Database.Repository.Where<ProjectBranchViewModel>(new {ProjectId, Name}).Any(b => b.Id != Id))
                yield return new ValidationResult(string.Format("There is already a branch named '{0}' inside the project with id '{1}'.", Name, ProjectId), new[]{"Name"});
        }
    }
}
