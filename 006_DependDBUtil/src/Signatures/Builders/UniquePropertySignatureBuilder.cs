/*
 * Extends the member signature with a bracketed list of parameter types and returns a
 * PropertySignatureDetail.
 */
using System.Linq;
using DependDB.Util.Signatures.Details;

namespace DependDB.Util.Signatures.Builders {
    public abstract class UniquePropertySignatureBuilder : UniqueParameterizedSignatureBuilder<PropertySignatureDetail> {
        /// <summary>
        /// Parameter types are formatted and listed in brackets only when there are any: type
        /// "System.Int32", name "Item" and parameters "System.String" and "System.Int32" give
        /// "System.Int32 Item[System.String, System.Int32]".
        /// </summary>
        public override string GetSignature() {
            var paramList = GetParameters();
            return string.Format("{0}{1} {2}{3}",
                                    IsStatic() ? "static " : "",
                                    FormatTypeName(GetFullyQualifiedType()),
                                    GetName(),
                                    paramList.Any() ? "[" + paramList.Select(FormatTypeName).Aggregate((a, b) => a + ", " + b) + "]" : "");
        }

        public override PropertySignatureDetail GetSignatureDetail() {
            // Unlike GetSignature and the base detail, this passes the raw type name without
            // placeholder formatting.
            return new PropertySignatureDetail(GetName(), GetFullyQualifiedType(), GetParameters(), IsStatic());
        }
    }
}
