/*
 * Records a namespace mismatch between two type signatures, with the default weight of 1.
 */
namespace DependDB.Util.Signatures.Differences
{
    
    public class NamespaceDifference : SignatureDifference<string>
    {
        
        public NamespaceDifference(string actualNamespace, string expectedNamespace)
            : base(actualNamespace, expectedNamespace)
        {
        }
    }
}
