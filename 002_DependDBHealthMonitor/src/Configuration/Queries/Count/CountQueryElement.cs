/*
 * Describes a count query with two optional caps that default to null when their attributes are
 * omitted. UriTemplate picks the xml/ path only for ResultType.Xml and json/ otherwise; its brace
 * placeholders name the assembly, the type and both caps.
 */
using System.Configuration;

namespace DependDB.HealthMonitor.Configuration.Queries.Count
{
    public class CountQueryElement : QueryElement
    {
        [ConfigurationProperty("projectCap", IsRequired = false, DefaultValue = null)]
        public int? ProjectCap
        {
            get { return (int?)base["projectCap"]; }
            set { base["projectCap"] = value; }
        }

        [ConfigurationProperty("dependencyCap", IsRequired = false, DefaultValue = null)]
        public int? DependencyCap
        {
            get { return (int?)base["dependencyCap"]; }
            set { base["dependencyCap"] = value; }
        }

        protected override string UriTemplate
        {
            get { return ResultType == ResultType.Xml ? "xml/count?an={assemblyName}&fqtn={fullyQualifiedTypeName}&pc={projectCap}&dc={dependencyCap}" : "json/count?an={assemblyName}&fqtn={fullyQualifiedTypeName}&pc={projectCap}&dc={dependencyCap}"; }
        }
    }
}
