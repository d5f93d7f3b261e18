/*
 * Collects warnings and errors, tells whether there are any, and sends a report of them. The
 * generic form also exposes its formatter.
 */
using System;
using System.Collections.Generic;

namespace DependDB.Util.Reporting {
	public interface IReporter {
		void ReportWarning(object message);
		void ReportError(Exception ex);

		void SendReport();

		bool HasErrors { get; }
		IEnumerable<Exception> Errors { get; }

		bool HasWarnings { get; }
		IEnumerable<object> Warnings { get; }
	}

	public interface IReporter<out T> : IReporter where T : IReportFormatter {
		T Formatter { get; }
	}
}
