/*
 * Builds a unique type signature from a fully qualified type name and a separately supplied list
 * of generic parameters, whose count replaces the base class's generic parameter count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DependDB.Util;
using DependDB.Util.Signatures.Builders;

namespace DependDB.Xml.UniqueSignatureBuilders
{
    public class XmlUniqueTypeSignatureBuilder : UniqueTypeSignatureBuilder
    {
        private readonly int _genericTypeParameterCount;

        public XmlUniqueTypeSignatureBuilder(string fullyQualifiedTypeName, IEnumerable<GenericParameter> genericTypeParameters)
        {
            ArgumentUtility.CheckNotNull("fullyQualifiedTypeName", fullyQualifiedTypeName);

            ParseSignature(fullyQualifiedTypeName);
            // A null list counts as zero, so callers may pass null for non-generic types;
            // otherwise the sequence is enumerated once to count it.
            _genericTypeParameterCount = (genericTypeParameters != null) ? genericTypeParameters.Count() : 0;
        }

        protected override int GetGenericParameterCount()
        {
            return _genericTypeParameterCount;
        }
    }
}
