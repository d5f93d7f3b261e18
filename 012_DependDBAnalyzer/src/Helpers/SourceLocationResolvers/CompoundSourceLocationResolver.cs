/*
 * Chains several resolvers, tries them in constructor order and returns the first result that is
 * not SourceLocation.Dummy.
 */
using System;
using DependDB.Analyzer.Base;
using Microsoft.Cci;

namespace DependDB.Analyzer.Helpers.SourceLocationResolvers
{
  public class CompoundSourceLocationResolver : ISourceLocationResolver
  {
    private readonly ISourceLocationResolver[] _resolvers;

    public CompoundSourceLocationResolver (params ISourceLocationResolver[] resolvers)
    {
      _resolvers = resolvers;
    }

    public SourceLocation ResolveSourceLocation (IOperation metadata)
    {
      // Starting from Dummy means an empty resolver list yields Dummy; when every resolver fails,
      // the last result is returned, and by the loop's own test it equals Dummy.
      var location = SourceLocation.Dummy;

      foreach (var sourceLocationResolver in _resolvers)
      {
        location = sourceLocationResolver.ResolveSourceLocation (metadata);

        if (!location.Equals (SourceLocation.Dummy))
          return location;
      }
      return location;
    }

    public SourceLocation ResolveSourceLocation (IObjectWithLocations metadata)
    {
      var location = SourceLocation.Dummy;

      foreach (var sourceLocationResolver in _resolvers)
      {
        location = sourceLocationResolver.ResolveSourceLocation (metadata);

        if (!location.Equals (SourceLocation.Dummy))
          return location;
      }
      return location;
    }
  }
}
