/*
 * Supplies each text piece of a report: an overall header and footer, a warning section with a
 * counted header and begin, body and end texts for each warning, a matching error section with
 * sub-error header and footer, and texts for no errors or no warnings.
 */
using System;

namespace DependDB.Util.Reporting {
	public interface IReportFormatter {
		string FormatHeader();

		string FormatWarningHeader(int nrOfWarnings);
		string FormatBeginWarning(object message);
		string FormatWarning(object message);
		string FormatEndWarning(object message);
		string FormatWarningFooter();

		string FormatErrorHeader(int nrOfErrors);
		string FormatBeginError(Exception exception);
		string FormatError(Exception exception);
		string FormatEndError(Exception exception);
		string FormatSubErrorHeader();
		string FormatSubErrorFooter();
		string FormatErrorFooter();

		string FormatFooter();

		string FormatNoErrors();
		string FormatNoWarnings();
	}
}
