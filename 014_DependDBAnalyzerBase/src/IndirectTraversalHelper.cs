/*
 * Decides, from a dependency type name, whether a dependency is one of the kinds still reported
 * when it points into an own-project assembly.
 */
namespace DependDB.Analyzer.Base
{
   using System;

   /// <summary>
   /// Provides helper methods for indirectly traversed dependencies.
   /// </summary>
   public static class IndirectTraversalHelper
   {
      public static bool IsAnIndirectTraversedDependencyType(string dependencyType)
      {
         // Enum.Parse is case-sensitive here and throws for null or for any name that is not a
         // DependencyType member.
         DependencyType type = (DependencyType)Enum.Parse(typeof(DependencyType), dependencyType);

         switch (type)
         {
            case DependencyType.Inheritance:
            case DependencyType.Implementation:
            case DependencyType.MemberOverride:
            case DependencyType.MemberImplementation:
               return true;
            default:
               return false;
         }
      }
   }
}
