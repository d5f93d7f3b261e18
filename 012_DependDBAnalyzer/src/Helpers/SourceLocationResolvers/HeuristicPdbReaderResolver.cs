using System.Collections.Generic;
using System.IO;
using System.Linq;
using DependDB.Analyzer.Base;
using Microsoft.Cci;
using DependDB.Util;

namespace DependDB.Analyzer.Helpers.SourceLocationResolvers
{
  /// <summary>
  /// This SourceLocation resolver tries to find a source code location for entities that normally don't have a location,
  /// i.e. when building implicit dependencies. The Dependency must be know it's containing type.
  /// 
  /// As heurisitc it takes the filename of the first primary source location which is in the PDB, and uses the shortest
  /// fileName as SourceFile.
  /// For the StartLine, it always uses the 1.
  /// </summary>
  public class HeuristicPdbReaderResolver : SourceLocationResolverBase
  {
    private readonly ITypeDefinition _containingType;

    public HeuristicPdbReaderResolver(MetadataEventArgs args, string projectRoot)
      : base(args, projectRoot)
    {
          // May be null; in that case both overloads return Dummy unless the metadata passed in is
          // itself a type definition.
          _containingType = args.ContainingType;
    }

    public override SourceLocation ResolveSourceLocation (IOperation metadata)
    {
      ArgumentUtility.CheckNotNull("metadata", metadata);

      if (PdbReader == null)
        return SourceLocation.Dummy;

      if (_containingType != null)
        return ResolveSourceLocation(_containingType);
      else
        return SourceLocation.Dummy;
    }

    public override SourceLocation ResolveSourceLocation (IObjectWithLocations metadata)
    {
      ArgumentUtility.CheckNotNull("metadata", metadata);

      if (PdbReader == null)
        return SourceLocation.Dummy;

      var type = metadata as ITypeDefinition ?? _containingType;

      if (type == null)
        return SourceLocation.Dummy;

      return GetApproximatedSourceLocation(type);
    }

    private SourceLocation GetApproximatedSourceLocation(ITypeDefinition typeDefinition)
    {

      // Members without a PDB location yield null and IsReal filters them out; Distinct drops
      // duplicates as the location objects' own equality defines them.
      var possibleSourceLocations = typeDefinition.Members
                                                .Select(GetPrimarySourceLocation)
                                                .Where(IsReal)
                                                .Distinct();

      return GetBestSourceFile(possibleSourceLocations);
    }

    private bool IsReal(IPrimarySourceLocation loc)
    {
      return loc != null && loc.PrimarySourceDocument != null && loc.PrimarySourceDocument.Location != null;
    }

    private SourceLocation GetBestSourceFile(IEnumerable<IPrimarySourceLocation> sourceLocations)
    {
      var notNullSourceLocations = sourceLocations.Where(sl => sl != null);

      // The shortest file name wins, e.g. Foo.cs (6 characters) sorts before Foo.Designer.cs (15);
      // a null file name sorts last through int.MaxValue, and because OrderBy is stable, ties keep
      // member order.
      var orderedByFileNameLength = notNullSourceLocations.OrderBy(sl =>
                                                                     {
                                                                       var filename = Path.GetFileName(sl.Document.Location);
                                                                       if (filename != null)
                                                                         return filename.Length;
                                                                       else return int.MaxValue;
                                                                     });

      // The ordered sequence is lazy, so this check and the later First each run the query; the
      // check makes sure First has an element to return.
      if (!orderedByFileNameLength.Any())
        return SourceLocation.Dummy;

      return GetRealSourceLocation(orderedByFileNameLength);
    }



    private IPrimarySourceLocation GetPrimarySourceLocation (IObjectWithLocations objectWithLocations)
    {
      // Only the first of the closest locations is used; an empty result becomes null so that
      // IsReal drops the member.
      var sourceLocations = PdbReader.GetClosestPrimarySourceLocationsFor (objectWithLocations.Locations);
      if (!sourceLocations.Any())
        return null;
      return sourceLocations.First();
    }

    private SourceLocation GetRealSourceLocation (IEnumerable<IPrimarySourceLocation> sourceLocations)
    {
      var exactSourceLocation = sourceLocations.First();
      // The line is fixed at 1 because only the file is known; a path that
      // GetRelativeSourceFilePath turns into null or empty yields Dummy instead.
      var sourceFile = PathUtility.GetRelativeSourceFilePath (ProjectRoot, exactSourceLocation.PrimarySourceDocument.Location);
      if (string.IsNullOrEmpty (sourceFile))
        return SourceLocation.Dummy;

      return new SourceLocation
             {
                 File = sourceFile,
                 Line = 1
             };
    }

  }
}
