/*
 * Type-level detail query with no extra attributes; only the path differs, xml/typedetail for Xml
 * results and json/typedetail otherwise.
 */
namespace DependDB.HealthMonitor.Configuration.Queries.Detail
{
    public class TypeDetailQueryElement : QueryElement
    {
        protected override string UriTemplate
        {
            get { return ResultType == ResultType.Xml ? "xml/typedetail?an={assemblyName}&fqtn={fullyQualifiedTypeName}" : "json/typedetail?an={assemblyName}&fqtn={fullyQualifiedTypeName}"; }
        }
    }
}
