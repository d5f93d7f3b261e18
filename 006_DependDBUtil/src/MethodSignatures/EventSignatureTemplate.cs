/*
 * Delegate that builds a T from the parts of an event signature.
 */
namespace DependDB.Util.MethodSignatures {
	public delegate T EventSignatureTemplate<out T>(
		string fullEventName, string eventName, string qualifiers, string eventType, string partType);
}
