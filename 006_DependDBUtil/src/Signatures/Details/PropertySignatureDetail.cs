using System.Collections.Generic;
using System.Linq;

namespace DependDB.Util.Signatures.Details
{
  /// <summary>
  /// Represents a class which exposes all available information about a property from a code-coverage 
  /// perspective.
  /// </summary>
  public class PropertySignatureDetail : MemberSignatureDetail
  {
    /// <summary>
    /// Gets or sets the parameters used in the property.
    /// </summary>
    public IEnumerable<string> Parameters { get; set; }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="name">Property name</param>
    /// <param name="type">Return type of the property</param>
    /// <param name="parameters">Parameteres used in the property</param>
    /// <param name="isStatic">Defines if the property is static or not</param>
    public PropertySignatureDetail(string name, string type, IEnumerable<string> parameters, bool isStatic)
      : base(name, type, isStatic)
    {
      // Unlike MethodSignatureDetail, a null value is stored as it is, so callers must check
      // Parameters before enumerating it.
      Parameters = parameters;
    }
  }
}
