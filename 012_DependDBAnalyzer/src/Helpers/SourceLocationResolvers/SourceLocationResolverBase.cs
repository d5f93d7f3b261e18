/*
 * Shared base for the single resolvers that captures the PDB reader from the event args and the
 * project root. ProjectRoot must be non-null and non-empty, but PdbReader may be null, so each
 * subclass checks it before use.
 */
using Microsoft.Cci;
using DependDB.Analyzer.Base;
using DependDB.Util;

namespace DependDB.Analyzer.Helpers.SourceLocationResolvers
{
  public abstract class SourceLocationResolverBase : ISourceLocationResolver 
  {
    protected SourceLocationResolverBase (MetadataEventArgs args, string projectRoot) 
    {
      ArgumentUtility.CheckNotNull ("args", args);
      ArgumentUtility.CheckNotNullOrEmpty ("projectRoot", projectRoot);

      PdbReader = args.PdbReader;
      ProjectRoot = projectRoot;
    }

    protected string ProjectRoot { get; private set; }
    protected PdbReader PdbReader { get; private set; } 

    public abstract SourceLocation ResolveSourceLocation (IOperation metadata);
    public abstract SourceLocation ResolveSourceLocation (IObjectWithLocations metadata);
  }
}
