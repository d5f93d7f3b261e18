/*
 * Records that two ordered parameter lists differ, tagged as either method parameters or generic
 * method parameters.
 */
using System.Collections.Generic;

namespace DependDB.Util.Signatures.Differences
{
    public class ParameterDifference : SignatureCollectionDifference<string>
    {
        public enum ParameterType
        {
            MethodParameter,
            GenericMethodParameter
        }
        
        public ParameterDifference(ParameterType type, IEnumerable<string> actualParameters, IEnumerable<string> expectedParameters)
            : base(actualParameters, expectedParameters)
        {
            Type = type;
        }

        public ParameterType Type { get; set; }

        /// <summary>
        /// Equal only when both sequences match element by element and the tag matches, so a
        /// parameter mismatch and a generic parameter mismatch over the same lists stay distinct.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is ParameterDifference))
            {
                return false;
            }

            ParameterDifference castObject = (ParameterDifference) obj;
            return base.Equals(castObject) && Type.Equals(castObject.Type);
        }

        
        /// <summary>
        /// Folds the tag into the element-based hash of the base class, so equal instances still
        /// hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode() ^ Type.GetHashCode();
        }
    }
}
