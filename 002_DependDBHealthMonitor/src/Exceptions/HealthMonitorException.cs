/*
 * Exception raised for failed health-monitor queries; the QueryElement constructor prefixes the
 * message with the query's built request string so the failing request is visible.
 */
using System;
using DependDB.HealthMonitor.Configuration.Queries;

namespace DependDB.HealthMonitor.Exceptions
{
    public class HealthMonitorException : Exception
    {
        public HealthMonitorException(QueryElement query, Exception innerException = null) : this(BuildMessage(query), innerException)
        {
        }

        private static string BuildMessage(QueryElement query)
        {
            // Reading QueryString reruns its reflection-based substitution each time a message is
            // built.
            return string.Format("Error while querying '{0}': ", query.QueryString);
        }

        public HealthMonitorException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
