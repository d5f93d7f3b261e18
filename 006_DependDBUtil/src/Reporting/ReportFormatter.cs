/*
 * Supplies the text pieces that a Reporter joins into a report: the header, error and warning
 * sections with their headers, begin and end markers for each entry, sub-error wrappers for inner
 * exceptions, and footers. Every piece except the two section headers defaults to an empty string,
 * so a subclass overrides only the parts its output needs. The body of each error and of each
 * non-string warning comes from the two abstract Internal methods.
 */
using System;

namespace DependDB.Util.Reporting {
    public abstract class ReportFormatter : IReportFormatter {
        public virtual string FormatHeader() {
            return "";
        }

        public virtual string FormatWarningHeader(int nrOfWarnings) {
            // Pluralizes only above one: 1 gives "1 warning occurred: " and 3 gives "3 warnings
            // occurred: "; Reporter calls this only when the count is positive.
            return string.Format("{0} warning{1} occurred: ", nrOfWarnings, nrOfWarnings > 1 ? "s" : "");
        }

        public virtual string FormatBeginWarning(object message) {
            return "";
        }

        /// <summary>
        /// Strings pass through unchanged; any other object goes to FormatWarningInternal after the
        /// null check.
        /// </summary>
        public string FormatWarning(object message) {
            ArgumentUtility.CheckNotNull("message", message);
            if (!(message is string))
                return FormatWarningInternal(message);
            return (string)message;
        }

        public virtual string FormatEndWarning(object message) {
            return "";
        }

        public virtual string FormatWarningFooter() {
            return "";
        }

        public virtual string FormatErrorHeader(int nrOfErrors) {
            return string.Format("{0} error{1} occurred: ", nrOfErrors, nrOfErrors > 1 ? "s" : "");
        }

        public virtual string FormatBeginError(Exception exception) {
            return "";
        }

        public string FormatError(Exception exception) {
            ArgumentUtility.CheckNotNull("exception", exception);
            return FormatErrorInternal(exception);
        }

        public virtual string FormatEndError(Exception exception) {
            return "";
        }

        public virtual string FormatSubErrorHeader() {
            return "";
        }

        public virtual string FormatSubErrorFooter() {
            return "";
        }

        public virtual string FormatErrorFooter() {
            return "";
        }

        public virtual string FormatFooter() {
            return "";
        }

        public virtual string FormatNoErrors() {
            return "";
        }

        public virtual string FormatNoWarnings() {
            return "";
        }

        protected abstract string FormatWarningInternal(object message);
        protected abstract string FormatErrorInternal(Exception exception);
    }
}
