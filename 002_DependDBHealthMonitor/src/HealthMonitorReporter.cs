/*
 * Specializes the SMTP reporter to HTML-formatted mail and passes the title callback, the
 * recipient lists and a fixed true flag to its base.
 */
using System;
using System.Collections.Generic;
using DependDB.Util.Reporting;

namespace DependDB.HealthMonitor
{
    public class HealthMonitorReporter : SmtpReporter<HtmlMailReportFormatter>
    {
        public HealthMonitorReporter(Func<IEnumerable<object>, IEnumerable<Exception>, string> titleFunc, IEnumerable<string> toAddresses, IEnumerable<string> ccAddresses) 
            : base(titleFunc, new HtmlMailReportFormatter(), toAddresses, ccAddresses, true)
        {
        }
    }
}
