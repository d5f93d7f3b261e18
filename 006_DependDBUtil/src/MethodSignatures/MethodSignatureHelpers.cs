using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace DependDB.Util.MethodSignatures
{
  /// <summary>
  /// Provides static methods for creating and handling method signatures
  /// </summary>
  public static class MethodSignatureHelpers
  {
    /// <summary>
    /// Identifies the signature type for a given signature
    /// </summary>
    /// <param name="signature">Signature to parse</param>
    /// <returns>The signature type</returns>
    public static Signature GetSignatureTypeFromSignature(string signature)
    {
      // The order matters. "System.String get_Name()" also matches the method pattern, so accessor
      // patterns are tried before the general method pattern.
      if (IsValidSignature<PropertyGetSignature>(signature))
      {
        return PropertyGetSignature.Type;
      }
      else if (IsValidSignature<PropertySetSignature>(signature))
      {
        return PropertySetSignature.Type;
      }
      else if (IsValidSignature<EventAddSignature>(signature))
      {
        return EventAddSignature.Type;
      }
      else if (IsValidSignature<EventRemoveSignature>(signature))
      {
        return EventRemoveSignature.Type;
      }
      else if (IsValidSignature<MethodSignature>(signature))
      {
        return MethodSignature.Type;
      }
      else if (IsValidSignature<FieldSignature>(signature))
      {
        return FieldSignature.Type;
      }
      else if (IsValidSignature<TypeSignature>(signature))
      {
        return TypeSignature.Type;
      }
      else
      {
        return Signature.Type;
      }
    }

    /// <summary>
    /// Parses a valid signature with type <see cref="MethodSignature"/>
    /// </summary>
    /// <typeparam name="T">The return type of the template</typeparam>
    /// <param name="signature">Signature to parse</param>
    /// <param name="fullyQualifiedTypeName">Name of the type against which the signature is defined</param>
    /// <param name="template">Template to apply the signature match to</param>
    /// <returns>The output of the template as a type of T</returns>
    public static T ParseMethodSignature<T>(string signature, string fullyQualifiedTypeName, MethodSignatureTemplate<T> template)
    {
      if (!IsValidSignature<MethodSignature>(signature))
        throw new InvalidSignatureException(signature, MethodSignature.Type, "signature");

      // Matches again only to read the groups. The check above guarantees the match succeeds.
      var groups = Regex.Match(signature, MethodSignature.Type.RegEx).Groups;

      return
        template(
                  BuildFullSignature(fullyQualifiedTypeName, fqtn => fqtn + groups["name"].Value),
                  groups["name"].Value,
                  groups["qualifiers"].Value,
                  groups["returnType"].Value,
                  BuildParameterList(groups["paramList"].Value)
                );
    }

    /// <summary>
    /// Parses a valid signature with type <see cref="FieldSignature"/>
    /// </summary>
    /// <typeparam name="T">The return type of the template</typeparam>
    /// <param name="signature">Signature to parse</param>
    /// <param name="fullyQualifiedTypeName">Name of the type against which the signature is defined</param>
    /// <param name="template">Template to apply the signature match to</param>
    /// <returns>The output of the template as a type of T</returns>
    public static T ParseFieldSignature<T>(string signature, string fullyQualifiedTypeName, FieldSignatureTemplate<T> template)
    {
      if (!IsValidSignature<FieldSignature>(signature))
        throw new InvalidSignatureException(signature, FieldSignature.Type, "signature");

      var groups = Regex.Match(signature, FieldSignature.Type.RegEx).Groups;

      return
        template(
                  BuildFullSignature(fullyQualifiedTypeName, fqtn => fqtn + groups["name"].Value),
                  groups["name"].Value,
                  groups["qualifiers"].Value
                );
    }

    /// <summary>
    /// Parses a valid signature with type <see cref="EventSignature"/>
    /// </summary>
    /// <typeparam name="T">The return type of the template</typeparam>
    /// <param name="signature">Signature to parse</param>
    /// <param name="fullyQualifiedTypeName">Name of the type against which the signature is defined</param>
    /// <param name="template">Template to apply the signature match to</param>
    /// <returns>The output of the template as a type of T</returns>
    public static T ParseEventMemberSignature<T>(string signature, string fullyQualifiedTypeName, EventSignatureTemplate<T> template)
    {
      if (!IsValidSignature<EventSignature>(signature))
        throw new InvalidSignatureException(signature, EventSignature.Type, "signature");

      // The general event pattern accepts both add and remove, and partType records which one it
      // was.
      var groups = Regex.Match(signature, EventSignature.Type.RegEx).Groups;

      return
        template(
                  BuildFullSignature(fullyQualifiedTypeName, fqtn => fqtn + groups["name"].Value),
                  groups["name"].Value,
                  groups["qualifiers"].Value,
                  groups["eventType"].Value,
                  groups["partType"].Value
                );
    }

    /// <summary>
    /// Parses a valid signature with type <see cref="PropertySignature"/>
    /// </summary>
    /// <typeparam name="T">The return type of the template</typeparam>
    /// <param name="signature">Signature to parse</param>
    /// <param name="fullyQualifiedTypeName">Name of the type against which the signature is defined</param>
    /// <param name="template">Template to apply the signature match to</param>
    /// <returns>The output of the template as a type of T</returns>
    public static T ParsePropertyMemberSignature<T>(string signature,
                                                    string fullyQualifiedTypeName,
                                                    PropertySignatureTemplate<T> template)
    {
      string regExPattern;

      // The getter is tried first. A signature matching neither form throws, and the message names
      // PropertySignature.
      if (IsValidSignature<PropertyGetSignature>(signature))
      {
        regExPattern = PropertyGetSignature.Type.RegEx;
      }
      else if (IsValidSignature<PropertySetSignature>(signature))
      {
        regExPattern = PropertySetSignature.Type.RegEx;
      }
      else
      {
        throw new InvalidSignatureException(signature, PropertySignature.Type, "signature");
      }

      // For a getter, paramList holds the parenthesised arguments. For a setter, it holds the
      // arguments before the last, without parentheses.
      var groups = Regex.Match(signature, regExPattern).Groups;

      return
        template(
                  BuildFullSignature(fullyQualifiedTypeName, fqtn => fqtn + groups["name"].Value),
                  groups["name"].Value,
                  groups["qualifiers"].Value,
                  groups["propertyType"].Value,
                  groups["partType"].Value,
                  BuildParameterList(groups["paramList"].Value)
                );
    }

    private static IEnumerable<string> BuildParameterList(string paramList)
    {
      // "(System.Int32, System.String)" gives "System.Int32" and "System.String". Blank input and
      // "()" give an empty sequence.
      if (string.IsNullOrWhiteSpace(paramList)) return Enumerable.Empty<string>();

      var parameters = paramList.Trim('(', ')');

      if (!string.IsNullOrEmpty(parameters))
      {
        var parms = parameters.Split(',');
        // The sequence is lazy; the trimming runs when the caller enumerates it.
        return parms.Select(p => p.Trim());
      }
      else
        return Enumerable.Empty<string>();
    }

    private static string BuildFullSignature(string fullyQualifiedTypeName, Func<string, string> pattern)
    {
      // A null, empty or whitespace type name adds no prefix and no dot.
      if (!string.IsNullOrWhiteSpace(fullyQualifiedTypeName) && !string.IsNullOrEmpty(fullyQualifiedTypeName))
      {
        fullyQualifiedTypeName += '.';
      }
      else
      {
        fullyQualifiedTypeName = "";
      }

      return pattern(fullyQualifiedTypeName);
    }

    /// <summary>
    /// Checks validity of signature with a given signature type
    /// </summary>
    /// <typeparam name="T">The signature type to check the given signature against</typeparam>
    /// <param name="signature">The signature to check</param>
    /// <returns>True if the signature is valid</returns>
    public static bool IsValidSignature<T>(string signature) where T : Signature
    {
      // Looks up only a public static property named "Type" declared on T. It returns false when
      // that property is missing, when it does not yield a Signature, or when the signature is
      // null.
      var propInfo = typeof(T).GetProperty("Type", BindingFlags.Static | BindingFlags.Public);

      if (propInfo == null)
        return false;

      var sigObj = propInfo.GetValue(null, null) as Signature;

      if (sigObj == null)
        return false;

      return signature != null && Regex.IsMatch(signature, sigObj.RegEx);
    }
  }
}
