/*
 * Records a mismatch in a member's type name; any textual difference between the two strings
 * counts.
 */
namespace DependDB.Util.Signatures.Differences
{
    public class TypeDifference : SignatureDifference<string>
    {
        public TypeDifference(string actualFullyQualifiedTypeName, string expectedFullyQualifiedTypeName)
            : base(actualFullyQualifiedTypeName, expectedFullyQualifiedTypeName)
        {
        }
    }
}
