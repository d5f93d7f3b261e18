/*
 * Maps an IL operation, or a metadata object with locations, to a source file and line.
 */
namespace DependDB.Analyzer.Base
{
   using Microsoft.Cci;

   public interface ISourceLocationResolver
   {
      SourceLocation ResolveSourceLocation(IOperation metadata);

      SourceLocation ResolveSourceLocation(IObjectWithLocations metadata);
   }
}
