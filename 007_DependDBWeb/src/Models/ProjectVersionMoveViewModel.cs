/*
 * Form model for moving a project version to another branch: either an existing branch chosen by
 * SelectedProjectBranchId, or a new branch described by NewBranch, depending on MoveMode.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace DependDB.Web.Models
{
    public class ProjectVersionMoveViewModel : IViewModel, IValidatableObject
    {
        public int ProjectId { get; set; }
        public string ProjectName { get; set; }
        public int ProjectVersionId { get; set; }
        public string ProjectVersion { get; set; }
        public IEnumerable<ProjectBranchViewModel> PossibleProjectBranches { get; set; }
        public int SelectedProjectBranchId { get; set; }
        public string OriginalBranchName { get; set; }
        public MoveMode MoveMode { get; set; }
        public ProjectBranchViewModel NewBranch { get; set; }

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // In any other mode, no results are returned, so NewBranch is not checked at all.
            if (MoveMode == MoveMode.CreateNew)
            {
                var validationResults = new List<ValidationResult>();
                // NewBranch must be set in this mode, because a null instance makes the
                // ValidationContext constructor throw ArgumentNullException.
                var context = new ValidationContext(NewBranch, validationContext.ServiceContainer, validationContext.Items);
                // Without validateAllProperties, only Required property attributes are checked
                // before NewBranch's own Validate runs; an empty Name therefore returns the
                // Required message and skips the duplicate-name query.
                Validator.TryValidateObject(NewBranch, context, validationResults);

                foreach (var result in validationResults)
                    yield return result;
            }
        }
    }
}
