/*
 * Dependency type with its category and a description for each direction of the dependency.
 */
namespace DependDB.Web.Models
{
    public class DependencyTypeViewModel : IViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public string ForwardDescription { get; set; }
        public string BackwardDescription { get; set; }
    }
}
