namespace DependDB.Web.Models
{
    /// <summary>
    /// Marks a model that the mapping repository maps to and from an entity (see MappingConfig).
    /// </summary>
    public interface IViewModel
    {
    }
}
