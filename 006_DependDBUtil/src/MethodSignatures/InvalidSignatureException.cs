using System;
using System.Runtime;
using System.Security;
using System.Runtime.Serialization;

namespace DependDB.Util.MethodSignatures
{
  /// <summary>
  /// Thrown when a signature defining a generic path is found to be invalid.
  /// </summary>
  [Serializable]
  public class InvalidSignatureException : ArgumentException
  {
    /// <summary>
    /// Constructor
    /// </summary>
    protected InvalidSignatureException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="signature">The faulted signature</param>
    /// <param name="expectedSignatureType">The expected signature type</param>
    /// <param name="paramName">Name of the input parameter which caused the exception</param>
    /// <param name="innerException">Inner exception to attach to this exception</param>
    public InvalidSignatureException(string signature, Signature expectedSignatureType, string paramName = null, Exception innerException = null)
      : base("Invalid " + expectedSignatureType.GetType().Name + " \"" + signature + "\"", paramName, innerException)
    {
    }
  }
}
