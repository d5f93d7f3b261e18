/*
 * Read-only pairing of the dependency category list with the dependency type list; the constructor
 * sets both sequences once and keeps the references as passed.
 */
using System.Collections.Generic;

namespace DependDB.Web.Models
{
    public class DependencyCategorizationViewModel
    {
        public IEnumerable<DependencyCategoryViewModel> Categories { get; private set; }
        public IEnumerable<DependencyTypeViewModel> Types { get; private set; }

        public DependencyCategorizationViewModel(IEnumerable<DependencyCategoryViewModel> categories, IEnumerable<DependencyTypeViewModel> types)
        {
            Categories = categories;
            Types = types;
        }
    }
}
