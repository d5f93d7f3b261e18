/*
 * Builds a property signature from constructor values, including the list of parameter type names
 * used for indexers. It reports no generic type parameters, so type names pass through
 * FormatTypeName unchanged. An empty parameter list yields a signature without brackets; paramList
 * must not be null, since GetSignature enumerates it.
 */
using System.Collections.Generic;
using System.Linq;

namespace DependDB.Util.Signatures.Builders {
    public class SimpleUniquePropertySignatureBuilder : UniquePropertySignatureBuilder
    {
        private readonly string _name;
        private readonly bool _isStatic;
        private readonly string _fullyQualifiedType;
        private readonly IEnumerable<string> _paramList;

        public SimpleUniquePropertySignatureBuilder(string name, bool isStatic, string fullyQualifiedType, IEnumerable<string> paramList) {
            _name = name;
            _isStatic = isStatic;
            _fullyQualifiedType = fullyQualifiedType;
            _paramList = paramList;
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

        public override System.Collections.Generic.IEnumerable<string> GetGenericTypeParameters() {
            return Enumerable.Empty<string>();
        }

        protected override IEnumerable<string> GetParameters() {
            return _paramList;
        }
    }
}
