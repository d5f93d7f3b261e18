/*
 * Collects count queries as a basic map of countQuery elements keyed by query name. It also
 * carries the group's required warningThreshold attribute, parsed as a TimeSpan and applied to
 * every count query.
 */
using System;
using System.Configuration;

namespace DependDB.HealthMonitor.Configuration.Queries.Count
{
    [ConfigurationCollection(typeof(CountQueryElement), CollectionType = ConfigurationElementCollectionType.BasicMap)]
    public class CountQueryElementCollection : QueryElementCollection<CountQueryElement>
    {
        [ConfigurationProperty("warningThreshold", IsRequired = true)]
        public TimeSpan WarningThreshold
        {
            get { return (TimeSpan) base["warningThreshold"]; }
            set { base["warningThreshold"] = value; }
        }

        protected override string ElementName
        {
            get { return "countQuery"; }
        }
    }
}
