using System.Collections.Generic;
using System.Linq;

namespace DependDB.Util.Signatures.Details
{
  /// <summary>
  /// Represents a class which exposes all available information about a method from a code-coverage 
  /// perspective.
  /// </summary>
  public class MethodSignatureDetail : MemberSignatureDetail
  {
    /// <summary>
    /// Gets or sets the method's generic parameters.
    /// </summary>
    public IEnumerable<string> GenericMethodParameters { get; set; }

    /// <summary>
    /// Gets or sets the method parameters.
    /// </summary>
    public IEnumerable<string> Parameters { get; set; }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="methodName">Name of the method</param>
    /// <param name="fullyQualifiedReturnTypeName">Fully qualified return type of the method</param>
    /// <param name="isStatic">Defines if the method is declared as static</param>
    /// <param name="parameters">Parameters declared in the method</param>
    /// <param name="genericMethodParameters">Generic parameters declared on the method</param>
    public MethodSignatureDetail(string methodName,
                                 string fullyQualifiedReturnTypeName,
                                 bool isStatic = false,
                                 IEnumerable<string> parameters = null,
                                 IEnumerable<string> genericMethodParameters = null)
      : base(methodName, fullyQualifiedReturnTypeName, isStatic)
    {
      // Null arguments become empty sequences, so callers can enumerate without null checks. Empty
      // means no parameters, or a non-generic method.
      GenericMethodParameters = genericMethodParameters ?? Enumerable.Empty<string>();
      Parameters = parameters ?? Enumerable.Empty<string>();
    }
  }
}
