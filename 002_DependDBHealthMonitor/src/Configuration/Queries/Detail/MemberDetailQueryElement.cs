/*
 * Describes a detail query for one member of a type and requires a member kind and a member
 * signature in addition to what QueryElement holds. Xml results use the xml/memberdetail path and
 * every other ResultType uses json/memberdetail, with placeholders for assembly, type, member kind
 * and signature.
 */
using System.Configuration;
using DependDB.Util;

namespace DependDB.HealthMonitor.Configuration.Queries.Detail
{
    public class MemberDetailQueryElement : QueryElement
    {
        [ConfigurationProperty("memberType", IsRequired = true)]
        public MemberTypeEnum MemberType
        {
            get { return (MemberTypeEnum)base["memberType"]; }
            set { base["memberType"] = value; }
        }

        [ConfigurationProperty("memberSignature", IsRequired = true)]
        public string MemberSignature
        {
            get { return (string)base["memberSignature"]; }
            set { base["memberSignature"] = value; }
        }

        protected override string UriTemplate
        {
            get { return ResultType == ResultType.Xml ? "xml/memberdetail?an={assemblyName}&fqtn={fullyQualifiedTypeName}&mt={memberType}&ms={memberSignature}" : "json/memberdetail?an={assemblyName}&fqtn={fullyQualifiedTypeName}&mt={memberType}&ms={memberSignature}"; }
        }
    }
}
