/*
 * Compares DependencyParts by type name, member type and signature, and by assembly only when
 * asked.
 */
using System.Collections.Generic;
using DependDB.Xml.Util;

namespace DependDB.Xml
{
    public class DependencyPartComparer : IEqualityComparer<DependencyPart>
    {
        private readonly bool _ignoreAssemblyRef;

        public DependencyPartComparer(bool ignoreAssemblyRef)
        {
            _ignoreAssemblyRef = ignoreAssemblyRef;
        }

        public bool Equals(DependencyPart x, DependencyPart y)
        {
            return x.fullyQualifiedTypeName == y.fullyQualifiedTypeName && x.MemberType == y.MemberType &&
                   x.UniqueSignature == y.UniqueSignature && (_ignoreAssemblyRef || x.assemblyRef == y.assemblyRef);
        }

        public int GetHashCode(DependencyPart obj)
        {
            // With _ignoreAssemblyRef set, assemblyRef adds 0 to the hash, matching Equals, so
            // parts that differ only in assembly collapse into one. Only fullyQualifiedTypeName is
            // guarded against null here.
            return (_ignoreAssemblyRef ? 0 : obj.assemblyRef.GetHashCode()) ^
                   (obj.fullyQualifiedTypeName != null ? obj.fullyQualifiedTypeName.GetHashCode() : 0) ^
                   obj.MemberType.GetHashCode() ^
                   obj.UniqueSignature.GetHashCode();
        }
    }
}
