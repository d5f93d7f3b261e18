/*
 * Binds the dependDb/healthMonitor section of the application config to typed properties and
 * exposes it through one static instance. The section carries the service base URL, the
 * notification recipients and three query groups, and each group holds its own warning threshold.
 * AllQueries flattens every group into one sequence. GetWarningThresholdForQuery maps a query back
 * to its group's threshold by runtime type, so a new query kind needs a branch there as well as a
 * place in AllQueries.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using DependDB.HealthMonitor.Configuration.Notification;
using DependDB.HealthMonitor.Configuration.Queries;
using DependDB.HealthMonitor.Configuration.Queries.Count;
using DependDB.HealthMonitor.Configuration.Queries.Detail;
using DependDB.HealthMonitor.Configuration.Queries.Summary;

namespace DependDB.HealthMonitor.Configuration
{
    public class HealthMonitorConfiguration : ConfigurationSection
    {
        /// <summary>
        /// Read once when the type is first used; 'as' leaves this null when the section is absent
        /// or of another type.
        /// </summary>
        private static readonly HealthMonitorConfiguration s_settings = ConfigurationManager.GetSection("dependDb/healthMonitor") as HealthMonitorConfiguration;

        public static HealthMonitorConfiguration Settings
        {
            get { return s_settings; }
        }

        [ConfigurationProperty("baseServiceUrl", IsRequired = true)]
        public string BaseServiceUrl
        {
            get { return (string)base["baseServiceUrl"]; }
            set { base["baseServiceUrl"] = value; }
        }

        [ConfigurationProperty("notificationAddresses")]
        [ConfigurationCollection(typeof(EmailElement))]
        public EmailElementCollection NotificationAddresses
        {
            get { return (EmailElementCollection) this["notificationAddresses"]; }
        }

        public IEnumerable<QueryElement> AllQueries
        {
            get
            {
                // Lazy concatenation in a fixed order: count, type summary, members summary, type
                // detail, member detail; the consumer decides when it is enumerated.
                return (CountQueries.Cast<QueryElement>().
                        Concat(SummaryQueries.TypeSummaryQueries.Cast<QueryElement>()).
                        Concat(SummaryQueries.MembersSummaryQueries.Cast<QueryElement>()).
                        Concat(DetailQueries.TypeDetailQueries.Cast<QueryElement>()).
                        Concat(DetailQueries.MemberDetailQueries.Cast<QueryElement>()));
            }
        }

        [ConfigurationProperty("countQueries")]
        [ConfigurationCollection(typeof(CountQueryElement), AddItemName = "countQuery")]
        public CountQueryElementCollection CountQueries
        {
            get { return (CountQueryElementCollection)this["countQueries"]; }
        }

        [ConfigurationProperty("summaryQueries")]
        public SummaryQueryElement SummaryQueries
        {
            get { return (SummaryQueryElement)this["summaryQueries"]; }
        }

        [ConfigurationProperty("detailQueries")]
        public DetailQueryElement DetailQueries
        {
            get { return (DetailQueryElement)this["detailQueries"]; }
        }

        public TimeSpan GetWarningThresholdForQuery(QueryElement query)
        {
            if (query is CountQueryElement)
                return CountQueries.WarningThreshold;

            if (query is TypeSummaryQueryElement || query is MembersSummaryQueryElement)
                return SummaryQueries.WarningThreshold;

            if (query is TypeDetailQueryElement || query is MemberDetailQueryElement)
                return DetailQueries.WarningThreshold;

            // Reached for any other QueryElement subclass; a null query falls through every check
            // and fails on GetType instead.
            throw new ArgumentOutOfRangeException("query", string.Format("The given query of type '{0}' is not supported!", query.GetType()));
        }
    }
}
