/*
 * Records that a type's chain of enclosing type names differs; equality compares the two name
 * sequences element by element, in order.
 */
using System.Collections.Generic;

namespace DependDB.Util.Signatures.Differences
{
    public class EnclosingTypeNamesDifference : SignatureCollectionDifference<string>
    {
        public EnclosingTypeNamesDifference(IEnumerable<string> actualEnclosingTypeNames, 
            IEnumerable<string> expectedEnclosingTypeNames)
            : base(actualEnclosingTypeNames, expectedEnclosingTypeNames)
        {
        }
    }
}
