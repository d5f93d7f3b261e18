/*
 * Resolver that reports no location for any input: both overloads return Dummy, so in the compound
 * chain it always passes on to the next resolver.
 */
using DependDB.Analyzer.Base;
using Microsoft.Cci;

namespace DependDB.Analyzer.Helpers.SourceLocationResolvers
{
  public class SourceParsingResolver : SourceLocationResolverBase
  {
    public SourceParsingResolver(MetadataEventArgs args, string projectRoot) 
      : base(args, projectRoot) {}

    public override SourceLocation ResolveSourceLocation (IOperation metadata)
    {
      return SourceLocation.Dummy;
    }

    public override SourceLocation ResolveSourceLocation (IObjectWithLocations metadata)
    {
      return SourceLocation.Dummy;
    }
  }
}
