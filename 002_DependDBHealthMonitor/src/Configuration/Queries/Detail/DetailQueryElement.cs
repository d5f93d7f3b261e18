/*
 * Groups the detail queries under one element. Its required warningThreshold, parsed as a
 * TimeSpan, is the limit GetWarningThresholdForQuery returns for both type and member detail
 * queries. The two nested collections hold typeDetailQuery and memberDetailQuery children
 * respectively, and AllQueries reads type detail before member detail.
 */
using System;
using System.Configuration;

namespace DependDB.HealthMonitor.Configuration.Queries.Detail
{
    public class DetailQueryElement : ConfigurationElement
    {
        [ConfigurationProperty("warningThreshold", IsRequired = true)]
        public TimeSpan WarningThreshold
        {
            get { return (TimeSpan)base["warningThreshold"]; }
            set { base["warningThreshold"] = value; }
        }

        [ConfigurationProperty("typeDetailQueries")]
        [ConfigurationCollection(typeof(TypeDetailQueryElement), AddItemName = "typeDetailQuery")]
        public TypeDetailQueryElementCollection TypeDetailQueries
        {
            get { return (TypeDetailQueryElementCollection)this["typeDetailQueries"]; }
        }

        [ConfigurationProperty("memberDetailQueries")]
        [ConfigurationCollection(typeof(MemberDetailQueryElement), AddItemName = "memberDetailQuery")]
        public MemberDetailQueryElementCollection MemberDetailQueries
        {
            get { return (MemberDetailQueryElementCollection)this["memberDetailQueries"]; }
        }
    }
}
