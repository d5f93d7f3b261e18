/*
 * Builds a textual signature and a signature detail for a type member from abstract accessors for
 * its name, static flag, type and generic type parameters. Type names are rewritten so that
 * generic parameter names become positional placeholders, so two members that differ only in how
 * their type parameters are named get the same signature.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DependDB.Util.Signatures.Details;

namespace DependDB.Util.Signatures.Builders {
    public abstract class UniqueMemberSignatureBuilder<T> : IUniqueSignatureBuilder<T> where T : MemberSignatureDetail {
        public abstract string GetName();
        public abstract bool IsStatic();
        public abstract string GetFullyQualifiedType();
        public abstract IEnumerable<string> GetGenericTypeParameters();

        /// <summary>
        /// For a static member of type "System.String" named "Name" this gives "static
        /// System.String Name"; a non-static member drops the prefix.
        /// </summary>
        public virtual string GetSignature() {
            return string.Format("{0}{1} {2}",
                                    IsStatic() ? "static " : "",
                                    FormatTypeName(GetFullyQualifiedType()),
                                    GetName());
        }

        public virtual T GetSignatureDetail() {
            // Formats the type name the same way GetSignature does; property builders override
            // this to return a PropertySignatureDetail.
            return (T)(MemberSignatureDetail) new MemberSignatureDetail(GetName(), FormatTypeName(GetFullyQualifiedType()), IsStatic());
        }

        /// <summary>
        /// Uses "!" as the placeholder prefix together with this builder's own generic parameters.
        /// </summary>
        protected virtual string FormatTypeName(string typeName) {
            return FormatTypeName(typeName, GetGenericTypeParameters(), @"!");
        }

        protected string FormatTypeName(string typeName, IEnumerable<string> genericParameters, string prefix) {
            foreach (var genericParam in genericParameters.Select((p, i) => new { Param = p, Index = i })) {
                // Replaces each generic parameter name, when delimited on both sides, with prefix
                // plus its position. With parameters [T], "List<T>" becomes "List<!0>". The closing
                // delimiter is only looked at, so "Dictionary<T,T>" becomes "Dictionary<!0,!0>".
                typeName = Regex.Replace(
                    typeName,
                    @"([()<>,\s\[\]])" + genericParam.Param + @"(?=[()<>,\s\[\]])",
                    @"$1" + prefix + genericParam.Index);
                // A second pass handles a type name that is itself the parameter, alone or
                // followed by an array or generic suffix, which the first pattern misses because
                // it needs a delimiter before the name. With [T], "T" becomes "!0" and "T[]"
                // becomes "!0[]".
                typeName = Regex.Replace(
                    typeName,
                    @"^" + genericParam.Param + @"([\[<].*[\]>])?$",
                    @"" + prefix + genericParam.Index + @"$1");
            }

            return typeName;
        }
    }
}
