/*
 * Describes a summary query over named members of one type. The required members attribute is
 * passed as a single string, and ResultType chooses the xml/ or json/ memberssummary path.
 */
using System.Configuration;

namespace DependDB.HealthMonitor.Configuration.Queries.Summary
{
    public class MembersSummaryQueryElement : QueryElement
    {
        [ConfigurationProperty("members", IsRequired = true)]
        public string Members
        {
            get { return (string)base["members"]; }
            set { base["members"] = value; }
        }

        protected override string UriTemplate
        {
            get { return ResultType == ResultType.Xml ? "xml/memberssummary?an={assemblyName}&fqtn={fullyQualifiedTypeName}&members={members}" : "json/memberssummary?an={assemblyName}&fqtn={fullyQualifiedTypeName}&members={members}"; }
        }
    }
}
