/*
 * Holds the four parts of a type signature in settable properties. The enclosing names are kept as
 * the sequence passed in, so the caller decides whether it is a copy.
 */
using System.Collections.Generic;

namespace DependDB.Util.Signatures.Details {
	public class TypeSignatureDetail : SignatureDetail {
		public string Namespace { get; set; }
		public IEnumerable<string> EnclosingTypeNames { get; set; }
		public string TypeName { get; set; }
		public int GenericParameterCount { get; set; }

		public TypeSignatureDetail(string @namespace, IEnumerable<string> enclosingTypeNames, string typeName, int genericParameterCount) {
			Namespace = @namespace;
			EnclosingTypeNames = enclosingTypeNames;
			TypeName = typeName;
			GenericParameterCount = genericParameterCount;
		}
	}
}
