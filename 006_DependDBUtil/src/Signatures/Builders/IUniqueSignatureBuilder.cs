/*
 * Builds a signature string. The generic form also returns a matching SignatureDetail subtype.
 */
using DependDB.Util.Signatures.Details;
using DependDB.Util.Signatures.Parsers;

namespace DependDB.Util.Signatures.Builders {
	public interface IUniqueSignatureBuilder {
		string GetSignature();
	}

	public interface IUniqueSignatureBuilder<out T> : IUniqueSignatureBuilder where T : SignatureDetail {
		T GetSignatureDetail();
	}
}
