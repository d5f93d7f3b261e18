/*
 * Adds an abstract list of parameter type names to the member builder, for members that take
 * parameters, such as indexers.
 */
using System.Collections.Generic;
using DependDB.Util.Signatures.Details;

namespace DependDB.Util.Signatures.Builders {
    public abstract class UniqueParameterizedSignatureBuilder<T> : UniqueMemberSignatureBuilder<T> where T : MemberSignatureDetail {
        protected abstract IEnumerable<string> GetParameters();
    }
}
