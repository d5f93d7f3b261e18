/*
 * Reads a signature string into the implementing object's state.
 */
namespace DependDB.Util.Signatures.Parsers {
	public interface IUniqueSignatureParser {
		void ParseSignature(string signature);
	}
}
