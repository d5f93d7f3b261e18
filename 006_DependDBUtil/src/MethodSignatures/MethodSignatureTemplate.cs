/*
 * Delegate that builds a T from a method's names, qualifiers, return type and parameters.
 */
using System.Collections.Generic;

namespace DependDB.Util.MethodSignatures {
    public delegate T MethodSignatureTemplate<out T>(
        string fullMethodName, string methodName, string qualifiers, string returnType, IEnumerable<string> parameterList);
}
