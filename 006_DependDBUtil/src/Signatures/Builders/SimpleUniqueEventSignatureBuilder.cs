/*
 * Builds an event signature from the name, static flag and type given to its constructor. Because
 * it reports no generic type parameters, FormatTypeName leaves the type unchanged, so the
 * signature reads e.g. "static System.EventHandler Changed" and the detail is a plain
 * MemberSignatureDetail.
 */
using System.Collections.Generic;
using System.Linq;

namespace DependDB.Util.Signatures.Builders {
    public class SimpleUniqueEventSignatureBuilder : UniqueMemberSignatureBuilder<DependDB.Util.Signatures.Details.MemberSignatureDetail> {
        private readonly string _name;
        private readonly bool _isStatic;
        private readonly string _fullyQualifiedType;

        public SimpleUniqueEventSignatureBuilder(string name, bool isStatic, string fullyQualifiedType) {
            _name = name;
            _isStatic = isStatic;
            _fullyQualifiedType = fullyQualifiedType;
        }

        public override string GetName() {
            return _name;
        }

        public override bool IsStatic() {
            return _isStatic;
        }

        public override string GetFullyQualifiedType() {
            return _fullyQualifiedType;
        }

        public override IEnumerable<string> GetGenericTypeParameters() {
            return Enumerable.Empty<string>();
        }
    }
}
