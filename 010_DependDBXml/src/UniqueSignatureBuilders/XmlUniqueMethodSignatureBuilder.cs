/*
 * Adapts an XML Method record to UniqueMethodSignatureBuilder. It supplies the return type, name,
 * static flag, parameter types, the method's own generic parameter names, and the enclosing type's
 * generic parameter names. Null collections on the record are turned into empty sequences, so the
 * inherited GetSignature never enumerates null.
 */
namespace DependDB.Xml.UniqueSignatureBuilders
{
    using System.Collections.Generic;
    using System.Linq;
    using DependDB.Util;
    using DependDB.Util.Signatures.Builders;

    public class XmlUniqueMethodSignatureBuilder : UniqueMethodSignatureBuilder
    {
        private readonly Method _method;
        private readonly IEnumerable<string> _genericTypeParameters;

        public XmlUniqueMethodSignatureBuilder(Method method, IEnumerable<GenericParameter> genericTypeParameters)
        {
            // Fails at construction instead of later inside the first getter.
            ArgumentUtility.CheckNotNull("method", method);

            _method = method;
            // Only the generic parameter names are kept, through a lazy Select over the caller's
            // collection; a null collection gives an empty sequence.
            _genericTypeParameters = genericTypeParameters != null
                                         ? genericTypeParameters.Select(g => g.name)
                                         : Enumerable.Empty<string>();
        }

        public override string GetFullyQualifiedType()
        {
            return _method.type;
        }

        public override string GetName()
        {
            return _method.name;
        }

        protected override IEnumerable<string> GetParameters()
        {
            // Only parameter types feed the signature; parameter names are not used.
            return _method.Parameters != null ? _method.Parameters.Select(p => p.type) : Enumerable.Empty<string>();
        }

        public override bool IsStatic()
        {
            return _method.isStatic;
        }

        public override IEnumerable<string> GetGenericMethodParameters()
        {
            // These are the method's own generic parameters, kept apart from the enclosing type's
            // parameters returned below.
            return _method.GenericParameters != null
                       ? _method.GenericParameters.Select(gp => gp.name)
                       : Enumerable.Empty<string>();
        }

        public override IEnumerable<string> GetGenericTypeParameters()
        {
            return _genericTypeParameters;
        }
    }
}
