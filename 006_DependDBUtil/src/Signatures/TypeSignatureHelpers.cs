/*
 * Tests, by ordinal string matching, whether one type name is another type name or is nested in
 * it.
 */
using System;

namespace DependDB.Util.Signatures {
	public static class TypeSignatureHelpers {
		public static bool IsTypeOrNestedType(string topLevelTypeName, string otherTypeName) {
			// A null or blank name on either side gives false.
			if(string.IsNullOrEmpty(topLevelTypeName) || string.IsNullOrWhiteSpace(topLevelTypeName) || string.IsNullOrEmpty(otherTypeName) || string.IsNullOrWhiteSpace(otherTypeName)) {
				return false;
			}
			// "A.Outer" matches "A.Outer" and "A.Outer+Inner", because the latter contains
			// "A.Outer+".
			return topLevelTypeName == otherTypeName || otherTypeName.IndexOf(topLevelTypeName + "+", StringComparison.Ordinal) >= 0;
		}
	}
}
