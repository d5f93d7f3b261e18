/*
 * Holds the analyzed assemblies as DependDB.Xml records and maps CCI assemblies and types to the
 * integer ids used by the indexer.
 */
namespace DependDB.Analyzer.Base
{
   using System.Collections.Generic;
   using DependDB.Xml;
   using Microsoft.Cci;

   public interface IAssemblyManager
   {
      IEnumerable<DependDB.Xml.Assembly> Assemblies { get; }

      DependDB.Xml.Assembly this[int key] { get; }

      int GetAssemblyId(ITypeDefinition type);

      int GetAssemblyId(IAssembly assembly);

      void AddProjectAssembly(IAssembly assembly);
   }
}
