/*
 * Adapts an XML Event record to UniqueMemberSignatureBuilder by supplying its name, static flag,
 * type, and the enclosing type's generic parameter names. The inherited GetSignature, called from
 * XmlUniqueSignatureBuilder, builds the signature from these values.
 */
namespace DependDB.Xml.UniqueSignatureBuilders
{
    using System.Collections.Generic;
    using System.Linq;
    using DependDB.Util.Signatures.Builders;
    using DependDB.Util.Signatures.Details;

    public class XmlUniqueEventSignatureBuilder : UniqueMemberSignatureBuilder<MemberSignatureDetail>
    {
        private readonly Event _item;
        private readonly IEnumerable<GenericParameter> _genericTypeParameters;

        public XmlUniqueEventSignatureBuilder(Event item, IEnumerable<GenericParameter> genericTypeParameters)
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

        public override IEnumerable<string> GetGenericTypeParameters()
        {
            return _genericTypeParameters.Select(p => p.name);
        }
    }
}
