/*
 * Context handed to every metadata event. The assembly manager and PDB reader are fixed at
 * construction. The remaining properties are mutable and describe where in the module, type,
 * member tree the current item sits.
 */
namespace DependDB.Analyzer.Base
{
   using System;
   using System.Collections.Generic;
   using DependDB.Util;
   using Microsoft.Cci;

   /// <summary>
   /// Represents the event arguments for metadata events.
   /// </summary>
   public class MetadataEventArgs
   {
      public MetadataEventArgs(IAssemblyManager assemblyManager, PdbReader pdbReader)
      {
         ArgumentUtility.CheckNotNull("assemblyManager", assemblyManager);

         this.AssemblyManager = assemblyManager;
         // Only the assembly manager is checked, so PdbReader may be null.
         this.PdbReader = pdbReader;
         // Nested types are pushed and popped so the innermost enclosing type is always on top.
         this.ContainingTypes = new Stack<ITypeDefinition>();
      }

      public IAssemblyManager AssemblyManager { get; private set; }

      public PdbReader PdbReader { get; private set; }

      public EventArgs OptionalArgs { get; set; }

      public IModule ContainingModule { get; set; }

      public Stack<ITypeDefinition> ContainingTypes { get; set; }

      public ITypeDefinition ContainingType
      {
         get
         {
            // Returns null when no type is on the stack, for example while visiting module-level
            // items.
            return (this.ContainingTypes.Count > 0) ? this.ContainingTypes.Peek() : null;
         }
      }

      public IMethodDefinition ContainingMethod { get; set; }

      public IPropertyDefinition ContainingProperty { get; set; }

      public IFieldDefinition ContainingField { get; set; }

      public IEventDefinition ContainingEvent { get; set; }
   }
}
