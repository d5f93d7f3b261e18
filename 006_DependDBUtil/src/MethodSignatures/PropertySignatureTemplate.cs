/*
 * Delegate that builds a T from a property's names, qualifiers, types and parameters.
 */
using System.Collections.Generic;

namespace DependDB.Util.MethodSignatures {
	public delegate T PropertySignatureTemplate<out T>(
		string fullPropertyName, string propertyName, string qualifiers, string propertyType, string partType,
		IEnumerable<string> parameterList);
}
