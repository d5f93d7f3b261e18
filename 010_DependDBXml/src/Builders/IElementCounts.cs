/*
 * Exposes two read-only totals, one for projects and one for dependencies.
 */
namespace DependDB.Xml.Builders
{
    public interface IElementCounts
    {
        int ProjectCount { get; }
        int DependencyCount { get; }
    }
}
