/*
 * Runs the configured queries one at a time, timing each request; slow responses go to the
 * reporter as warnings and failures as errors. A caller calls ExecuteNext until it returns false,
 * then calls SendReport. Only the elapsed time and whether the download threw matter, and the
 * response body is discarded. BuildTitle is handed to the reporter so the mail subject reflects
 * the collected results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using DependDB.HealthMonitor.Configuration;
using DependDB.HealthMonitor.Configuration.Queries;
using DependDB.HealthMonitor.Exceptions;
using DependDB.Util;
using DependDB.Util.Reporting;
using log4net;

namespace DependDB.HealthMonitor
{
    public class HealthMonitor : IHealthMonitor
    {
        private static readonly ILog s_log = LogManager.GetLogger(typeof(HealthMonitor));

        private readonly QueryElement[] _queries;
        private int _nextIndex;
        private readonly IReporter _reporter;

        public HealthMonitor()
        {
            // Fixed once here, so config order sets execution order and _nextIndex indexes this
            // array.
            _queries = HealthMonitorConfiguration.Settings.AllQueries.ToArray();

            _reporter = new HealthMonitorReporter(BuildTitle, 
                                                  HealthMonitorConfiguration.Settings.NotificationAddresses.ToAddresses, 
                                                  HealthMonitorConfiguration.Settings.NotificationAddresses.CcAddresses);
        }

        private string BuildTitle(IEnumerable<object> warnings, IEnumerable<Exception> errors)
        {
            var warningsCount = warnings.Count();
            var errorsCount = errors.Count();

            var statusText = "SUCCESS";

            // Errors take precedence over warnings: one error and three warnings gives 'ERROR',
            // and zero errors with two warnings gives 'WARNINGS'.
            if (errorsCount > 0)
                statusText = errorsCount == 1 ? "ERROR" : "ERRORS";
            else if (warningsCount > 0)
                statusText = warningsCount == 1 ? "WARNING" : "WARNINGS";

            return string.Format("DependDB.HealthMonitor (on {0}): {1}", Environment.MachineName, statusText);
        }

        public bool ExecuteNext()
        {
            // Once past the end, every later call returns false; nothing resets the index.
            if (_nextIndex >= _queries.Length)
                return false;

            ExecuteQuery(_queries[_nextIndex++]);

            return true;
        }

        public void SendReport()
        {
            if (_reporter.HasErrors || _reporter.HasWarnings)
            {
                _reporter.SendReport();
                
                s_log.Info("Report successfully sent!");
            }
            else
            {
                s_log.Info("No warnings or errors occured therefore no report was sent!");
            }
        }

        private void ExecuteQuery(QueryElement query)
        {
            var url = BuildQueryUrl(query);

            var webClient = new WebClient();

            try
            {
                s_log.InfoFormat("Querying '{0}'...", url);

                // Only the download is timed, not the URL building or the logging.
                var timeNeeded = Timer.Time(() => webClient.DownloadString(url));
                
                s_log.InfoFormat("Query took {0}s!", Math.Round(timeNeeded.TotalSeconds, 2));

                var warningThreshold = HealthMonitorConfiguration.Settings.GetWarningThresholdForQuery(query);

                // The comparison is strictly greater, so a query taking exactly the threshold is
                // not reported. For example, 5.237s against a 5s threshold warns and shows 5.24s
                // and 5s.
                if (timeNeeded > warningThreshold)
                {
                    var warningMessage = string.Format("The query '{0}' took {1}s to execute and therefore exceeded the warning threshold of {2}s", query.QueryString, Math.Round(timeNeeded.TotalSeconds, 2), Math.Round(warningThreshold.TotalSeconds, 2));

                    s_log.WarnFormat(warningMessage);

                    _reporter.ReportWarning(warningMessage);
                }
            }
            catch (Exception e)
            {
                // Any failure, whether from the download or from an unsupported query type in the
                // threshold lookup, is recorded as an error tied to its query.
                s_log.Error(string.Format("Error while querying '{0}': ", url), e);

                _reporter.ReportError(new HealthMonitorException(query, e));
            }
        }

        private string BuildQueryUrl(QueryElement query)
        {
            var url = new StringBuilder();

            url.Append(HealthMonitorConfiguration.Settings.BaseServiceUrl);

            // Adds a separator only when one is missing, so a base of 'svc' and a base of 'svc/'
            // both give 'svc/' before the query string.
            if (!HealthMonitorConfiguration.Settings.BaseServiceUrl.EndsWith("/"))
                url.Append("/");

            url.AppendFormat(query.QueryString);
            
            return url.ToString();
        }
    }
}
