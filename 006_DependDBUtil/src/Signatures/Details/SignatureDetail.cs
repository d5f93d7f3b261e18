namespace DependDB.Util.Signatures.Details
{
    /// <summary>
    /// This class describes the basic type of a compiler signature.
    /// </summary>
    public class SignatureDetail
    {
    }
}
