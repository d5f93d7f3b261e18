/*
 * Basic map of typeSummaryQuery elements, keyed by query name and created as
 * TypeSummaryQueryElement instances by the generic base.
 */
using System.Configuration;

namespace DependDB.HealthMonitor.Configuration.Queries.Summary
{
    [ConfigurationCollection(typeof(TypeSummaryQueryElement), CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public class TypeSummaryQueryElementCollection : QueryElementCollection<TypeSummaryQueryElement>
    {
        protected override string ElementName
        {
            get { return "typeSummaryQuery"; }
        }
    }
}
