/*
 * Adapts an XML Property record to UniquePropertySignatureBuilder by supplying its name, static
 * flag, type, parameter types, and the enclosing type's generic parameter names. A null generic
 * list or parameter list on the record is treated as empty.
 */
using System.Collections.Generic;
using System.Linq;
using DependDB.Util.Signatures.Builders;

namespace DependDB.Xml.UniqueSignatureBuilders
{
    public class XmlUniquePropertySignatureBuilder : UniquePropertySignatureBuilder
    {
        private readonly Property _item;
        private readonly IEnumerable<GenericParameter> _genericTypeParameters;

        public XmlUniquePropertySignatureBuilder(Property item, IEnumerable<GenericParameter> genericTypeParameters)
        {
            _item = item;
            // A null list becomes empty, so GetGenericTypeParameters can call Select without a
            // check.
            _genericTypeParameters = genericTypeParameters ?? Enumerable.Empty<GenericParameter>();
        }

        public override string GetName()
        {
            return _item.name;
        }

        public override bool IsStatic()
        {
            return _item.isStatic;
        }

        public override string GetFullyQualifiedType()
        {
            return _item.type;
        }

        protected override IEnumerable<string> GetParameters()
        {
            // Parameter types go into the signature; a property without parameters gives an empty
            // sequence.
            return _item.Parameters != null ? _item.Parameters.Select(p => p.type) : Enumerable.Empty<string>();
        }

        public override IEnumerable<string> GetGenericTypeParameters()
        {
            return _genericTypeParameters.Select(p => p.name);
        }

        /// <summary>
        /// Unlike GetParameters, this returns the full Parameter records, names included, with null
        /// turned into an empty sequence.
        /// </summary>
        public IEnumerable<Parameter> GetParametersWithNames()
        {
            return _item.Parameters ?? Enumerable.Empty<Parameter>();
        }
    }
}
