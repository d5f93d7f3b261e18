/*
 * Turns CCI metadata references into their definitions and reports failures as warnings through
 * Analyzer.MessageSender. CCI marks a failed resolution by returning its Dummy definition object,
 * not null, so each method compares against those sentinels and returns false on a match. Two
 * static sets remember references that already failed, so an unresolvable type or method causes
 * one warning per process rather than one per lookup. ResolveMethods builds on ResolveMethod to
 * filter a sequence down to the resolvable definitions.
 */
using System.Collections.Generic;
using Microsoft.Cci;
using DependDB.Util;

namespace DependDB.Analyzer.Helpers
{
  public static class Resolver
  {
    /// <summary>
    /// Shared by both ResolveType overloads; it only grows for the life of the process and is never
    /// cleared.
    /// </summary>
    private static readonly HashSet<ITypeReference> s_unresolvableTypes = new HashSet<ITypeReference> ();
    private static readonly HashSet<IMethodReference> s_unresolvableMethods = new HashSet<IMethodReference> ();

    public static bool ResolveType(this ITypeReference typeReference, out ITypeDefinition typeDefinition)
    {
      ArgumentUtility.CheckNotNull ("typeReference", typeReference);

      typeDefinition = typeReference.ResolvedType;

      // On failure the out parameter still holds the Dummy definition, not null, so callers must
      // check the return value before using it.
      if (typeDefinition == Microsoft.Cci.Dummy.TypeDefinition)
      {
        if (!s_unresolvableTypes.Contains (typeReference))
        {
          Analyzer.MessageSender.SendWarning("Could not resolve type '{0}'!", typeReference);
          s_unresolvableTypes.Add (typeReference);
        }

        return false;
      }

      return true;
    }


    public static bool ResolveType(this INamedTypeReference typeReference, out INamedTypeDefinition typeDefinition)
    {
      ArgumentUtility.CheckNotNull ("typeReference", typeReference);

      typeDefinition = typeReference.ResolvedType;

      if (typeDefinition == Microsoft.Cci.Dummy.TypeDefinition)
      {
        if (!s_unresolvableTypes.Contains (typeReference))
        {
          Analyzer.MessageSender.SendWarning("Could not resolve type '{0}'!", typeReference);
          s_unresolvableTypes.Add (typeReference);
        }

        return false;
      }

      return true;
    }

    public static bool ResolveMethod(IMethodReference methodReference, out IMethodDefinition methodDefinition)
    {
      ArgumentUtility.CheckNotNull("methodReference", methodReference);

      methodDefinition = methodReference.ResolvedMethod;

      // A method counts as unresolved if the method itself, its containing type reference or that
      // type's definition is a Dummy, so a resolved method on an unresolved type is still
      // rejected.
      if (methodDefinition == Microsoft.Cci.Dummy.MethodDefinition || methodReference.ContainingType == Microsoft.Cci.Dummy.TypeReference
          || methodReference.ContainingType.ResolvedType == Microsoft.Cci.Dummy.TypeDefinition)
      {
        if (!s_unresolvableMethods.Contains (methodReference))
        {
          Analyzer.MessageSender.SendWarning("Could not resolve method '{0}'!", methodReference);
          s_unresolvableMethods.Add (methodReference);
        }

        return false;
      }

      return true;
    }

    public static IEnumerable<IMethodDefinition> ResolveMethods (this IEnumerable<IMethodReference> references)
    {
      var definitions = new List<IMethodDefinition>();

      IMethodDefinition definition;
      foreach (var methodReference in references)
      {
        // Unresolvable references are dropped here after their single warning; the list is built
        // eagerly, so warnings are sent when this method is called, not when the result is
        // enumerated.
        if (ResolveMethod(methodReference, out definition))
          definitions.Add(definition);
      }

      return definitions;
    }
  }
}
