/*
 * Records a mismatch in generic parameter count between the analyzed type and the stored one,
 * keeping the default weight of 1.
 */
namespace DependDB.Util.Signatures.Differences
{
    
    public class GenericParameterCountDifference : SignatureDifference<int>
    {
        
        public GenericParameterCountDifference(int actualGenericParameterCount, int expectedGenericParameterCount)
            : base(actualGenericParameterCount, expectedGenericParameterCount)
        {
        }
    }
}
