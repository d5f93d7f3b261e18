/*
 * Basic map of memberDetailQuery elements, keyed by query name and created as
 * MemberDetailQueryElement instances by the generic base.
 */
using System.Configuration;

namespace DependDB.HealthMonitor.Configuration.Queries.Detail
{
    [ConfigurationCollection(typeof(MemberDetailQueryElement), CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public class MemberDetailQueryElementCollection : QueryElementCollection<MemberDetailQueryElement>
    {
        protected override string ElementName
        {
            get { return "memberDetailQuery"; }
        }
    }
}
