/*
 * Entry points for finding where a metadata element or an IL operation sits in the project's
 * source. Each call builds a new CompoundSourceLocationResolver that tries the PDB lookup first,
 * then source parsing, then the type-based heuristic, and returns the first answer that is not
 * Dummy.
 */
using Microsoft.Cci;
using DependDB.Analyzer.Base;
using DependDB.Analyzer.Helpers.SourceLocationResolvers;
using DependDB.Util;


namespace DependDB.Analyzer.Helpers
{
  public static class SourceLocationHelpers
  {
    public static SourceLocation GetSourceLocation(MetadataEventArgs args, IObjectWithLocations objectWithLocations)
    {
      ArgumentUtility.CheckNotNull("args", args);
      ArgumentUtility.CheckNotNull("objectWithLocations", objectWithLocations);

      string projectRoot = Arguments.Instance.ProjectRoot;
      // Without a configured project root no path can be made relative, and the resolver base
      // constructor rejects an empty root, so Dummy is returned before any resolver is
      // constructed.
      if (string.IsNullOrEmpty(projectRoot))
        return SourceLocation.Dummy;

      var pdbResolver = new PdbReaderResolver(args, projectRoot);

      var parsingResolver = new SourceParsingResolver(args, projectRoot);
      var heuristicResolver = new HeuristicPdbReaderResolver(args, projectRoot);
      ISourceLocationResolver locationResolver = new CompoundSourceLocationResolver(pdbResolver, parsingResolver, heuristicResolver);

      return locationResolver.ResolveSourceLocation(objectWithLocations);
    }

    public static SourceLocation GetSourceLocation(MetadataEventArgs args, IOperation operation)
    {
      ArgumentUtility.CheckNotNull("args", args);
      ArgumentUtility.CheckNotNull("operation", operation);

      string projectRoot = Arguments.Instance.ProjectRoot;
      if (string.IsNullOrEmpty(projectRoot))
        return SourceLocation.Dummy;

      // Uses the same resolver order as the other overload; only the argument passed to
      // ResolveSourceLocation differs.
      var pdbResolver = new PdbReaderResolver(args, projectRoot);

      var parsingResolver = new SourceParsingResolver(args, projectRoot);
      var heurisitcResolver = new HeuristicPdbReaderResolver(args, projectRoot);
      ISourceLocationResolver locationResolver = new CompoundSourceLocationResolver(pdbResolver, parsingResolver, heurisitcResolver);

      return locationResolver.ResolveSourceLocation(operation);
    }
  }
}
