/*
 * Resolves a location straight from the PDB by asking the reader for the closest primary source
 * locations of an operation's single location or of an object's locations. It then turns the first
 * of these into a path relative to the project root plus its start line. A missing reader, an
 * empty result, a path that becomes null or empty, or one special start-line value each give
 * Dummy.
 */
using System.Linq;
using DependDB.Analyzer.Base;
using Microsoft.Cci;
using DependDB.Util;
using System.Collections.Generic;

namespace DependDB.Analyzer.Helpers.SourceLocationResolvers
{
  public class PdbReaderResolver : SourceLocationResolverBase
  {
    public PdbReaderResolver (MetadataEventArgs args, string projectRoot)
        : base (args, projectRoot) {}

    public override SourceLocation ResolveSourceLocation (IOperation metadata)
    {
      ArgumentUtility.CheckNotNull ("metadata", metadata);

      if (PdbReader == null)
        return SourceLocation.Dummy;

      var sourceLocations = PdbReader.GetClosestPrimarySourceLocationsFor (metadata.Location);
      if (!sourceLocations.Any())
        return SourceLocation.Dummy;

      return GetRealSourceLocation(sourceLocations);
    }

    public override SourceLocation ResolveSourceLocation (IObjectWithLocations metadata)
    {
      ArgumentUtility.CheckNotNull("metadata", metadata);

      if (PdbReader == null)
        return SourceLocation.Dummy;
      var sourceLocations = PdbReader.GetClosestPrimarySourceLocationsFor(metadata.Locations);
      if (!sourceLocations.Any())
        return SourceLocation.Dummy;
      return GetRealSourceLocation(sourceLocations);
    }

    private SourceLocation GetRealSourceLocation (IEnumerable<IPrimarySourceLocation> sourceLocations)
    {
      var exactSourceLocation = sourceLocations.First();
      var sourceFile = PathUtility.GetRelativeSourceFilePath (ProjectRoot, exactSourceLocation.PrimarySourceDocument.Location);
      if (string.IsNullOrEmpty (sourceFile))
        return SourceLocation.Dummy;
      var sourceLocation = new SourceLocation
                           {
                               File = sourceFile,
                               Line = exactSourceLocation.StartLine
                           };

      // A start line equal to this fixed value is not treated as a real line, so Dummy is returned
      // and the compound resolver moves on to the next resolver.
      if (sourceLocation.Line == 16707566)
        return SourceLocation.Dummy;

      return sourceLocation;
    }
  }
}
