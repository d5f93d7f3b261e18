/*
 * Basic map of typeDetailQuery elements, keyed by query name and created as TypeDetailQueryElement
 * instances by the generic base.
 */
using System.Configuration;

namespace DependDB.HealthMonitor.Configuration.Queries.Detail
{
    [ConfigurationCollection(typeof(TypeDetailQueryElement), CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public class TypeDetailQueryElementCollection : QueryElementCollection<TypeDetailQueryElement>
    {
        protected override string ElementName
        {
            get { return "typeDetailQuery"; }
        }
    }
}
