/*
 * Editable settings of a dependency category, with labels for each field supplied through
 * DisplayName attributes.
 */
using System.ComponentModel;
using System.Web.Mvc;

namespace DependDB.Web.Models
{
    public class DependencyCategoryViewModel : IViewModel
    {
        /// <summary>
        /// The category's key is its name, so Id is a string and is shown as Name.
        /// </summary>
        [DisplayName("Name")]
        public string Id { get; set; }

        [DisplayName("Traverse indirect dependencies?")]
        public bool TraverseIndirectDependencies { get; set; }

        [DisplayName("Traverse in both directions?")]
        public bool TraverseInBothDirections { get; set; }

        /// <summary>
        /// The two Show flags are labelled as questions about counting direct and indirect
        /// dependencies.
        /// </summary>
        [DisplayName("Count direct dependencies?")]
        public bool ShowDirectCountInSummary { get; set; }

        [DisplayName("Count indirect dependencies?")]
        public bool ShowIndirectCountInSummary { get; set; }
    }
}
