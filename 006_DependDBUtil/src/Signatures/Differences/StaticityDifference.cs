/*
 * Records that one signature is static and the other is not; Actual and Expected hold the two
 * flags.
 */
namespace DependDB.Util.Signatures.Differences
{
    
    public class StaticityDifference : SignatureDifference<bool>
    {
        
        public StaticityDifference(bool actualStaticity, bool expectedStaticity)
            : base(actualStaticity, expectedStaticity)
        {
        }
    }
}
