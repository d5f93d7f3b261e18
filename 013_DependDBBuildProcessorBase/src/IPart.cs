/*
 * Common contract for parts: a settable name and a read-only type label.
 */
namespace DependDB.BuildProcessor.Base
{
    public interface IPart
    {
        string Name { get; set; }
        string Type { get; }
    }
}
