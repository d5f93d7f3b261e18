/*
 * Metadata contract for build processor parts, carrying only a name.
 */
namespace DependDB.BuildProcessor.Base
{
    public interface IBuildProcessorPartMetadata
    {
        string Name { get; }
    }
}
