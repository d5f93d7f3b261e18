/*
 * Basic map of membersSummaryQuery elements, keyed by query name and created as
 * MembersSummaryQueryElement instances by the generic base.
 */
using System.Configuration;

namespace DependDB.HealthMonitor.Configuration.Queries.Summary
{
    [ConfigurationCollection(typeof(MembersSummaryQueryElement), CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public class MembersSummaryQueryElementCollection : QueryElementCollection<MembersSummaryQueryElement>
    {
        protected override string ElementName
        {
            get { return "membersSummaryQuery"; }
        }
    }
}
