/*
 * Groups the summary queries under one element. Its required warningThreshold, parsed as a
 * TimeSpan, is what GetWarningThresholdForQuery returns for both type and members summary queries.
 * The nested collections hold typeSummaryQuery and membersSummaryQuery children, and AllQueries
 * places type summaries before members summaries, after all count queries.
 */
using System;
using System.Configuration;

namespace DependDB.HealthMonitor.Configuration.Queries.Summary
{
    public class SummaryQueryElement : ConfigurationElement
    {
        [ConfigurationProperty("warningThreshold", IsRequired = true)]
        public TimeSpan WarningThreshold
        {
            get { return (TimeSpan)base["warningThreshold"]; }
            set { base["warningThreshold"] = value; }
        }

        [ConfigurationProperty("typeSummaryQueries")]
        [ConfigurationCollection(typeof(TypeSummaryQueryElement), AddItemName = "typeSummaryQuery")]
        public TypeSummaryQueryElementCollection TypeSummaryQueries
        {
            get { return (TypeSummaryQueryElementCollection)this["typeSummaryQueries"]; }
        }

        [ConfigurationProperty("membersSummaryQueries")]
        [ConfigurationCollection(typeof(MembersSummaryQueryElement), AddItemName = "membersSummaryQuery")]
        public MembersSummaryQueryElementCollection MembersSummaryQueries
        {
            get { return (MembersSummaryQueryElementCollection)this["membersSummaryQueries"]; }
        }
    }
}
