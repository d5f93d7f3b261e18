/*
 * Type-level summary query with no extra attributes; Xml results use xml/typesummary and any other
 * ResultType uses json/typesummary.
 */
namespace DependDB.HealthMonitor.Configuration.Queries.Summary
{
    public class TypeSummaryQueryElement : QueryElement
    {
        protected override string UriTemplate
        {
            get { return ResultType == ResultType.Xml ? "xml/typesummary?an={assemblyName}&fqtn={fullyQualifiedTypeName}" : "json/typesummary?an={assemblyName}&fqtn={fullyQualifiedTypeName}"; }
        }
    }
}
