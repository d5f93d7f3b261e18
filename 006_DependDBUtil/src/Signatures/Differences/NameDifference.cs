/*
 * Records a mismatch in a type or member name, weighted 100 against the default of 1, so it counts
 * far more.
 */
namespace DependDB.Util.Signatures.Differences
{
    public class NameDifference : SignatureDifference<string>
    {
        
        public NameDifference(string actualName, string expectedName)
            : base(actualName, expectedName)
        {
        }

        
        public override int Weight
        {
            get { return 100; }
        }
    }
}
