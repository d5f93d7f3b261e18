/*
 * Project row with a required name, its branch count and whether it may be deleted.
 */
using System.ComponentModel.DataAnnotations;

namespace DependDB.Web.Models
{
    public class ProjectViewModel : IViewModel
    {
        public int Id { get; set; }
        
        [Required]
        public string Name { get; set; }

        public int BranchCount { get; set; }
        public bool CanBeDeleted { get; set; }
    }
}
