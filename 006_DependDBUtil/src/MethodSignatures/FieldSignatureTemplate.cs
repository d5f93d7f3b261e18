/*
 * Delegate that builds a T from a field's names and qualifiers.
 */
namespace DependDB.Util.MethodSignatures {
	public delegate T FieldSignatureTemplate<out T>(string fullFieldName, string fieldName, string qualifiers);
}
