/*
 * Records the exception with the given reporter instead of raising it; Throw in the base class
 * still throws ThrowerException afterwards.
 */
using System;
using DependDB.Util.Throwing;

namespace DependDB.Util.Reporting {
    public class ReportingThrower : Thrower {
        private readonly IReporter _reporter;

        public ReportingThrower(IReporter reporter) {
            _reporter = reporter;
        }

        protected override void ProcessException(Exception ex) {
            _reporter.ReportError(ex);
        }
    }
}
