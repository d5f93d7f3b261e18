/*
 * Renders a report as an HTML mail body by wrapping the base formatter's texts in markup. Section
 * titles from the base class go into h3 elements, each error or warning list into a div holding a
 * ul, and each entry into an li. Exception and warning bodies still come from the plugin
 * formatters of MefReportFormatter; this class adds only the surrounding tags.
 */
using System;

namespace DependDB.Util.Reporting {
    public class HtmlMailReportFormatter : MefReportFormatter {
        private const string headerTag = "h3";

        public string Header { get; set; }

        /// <summary>
        /// Returns Header as set, so the report opens with whatever markup the caller supplied; an
        /// unset Header is null.
        /// </summary>
        public override string FormatHeader() {
            return Header;
        }

        public override string FormatNoErrors() {
            return String.Format("<{0}>{1}</{0}>", headerTag, base.FormatNoErrors());
        }

        public override string FormatErrorHeader(int nrOfErrors) {
            return String.Format("<{0}>{1}</{0}><div><ul>", headerTag, base.FormatErrorHeader(nrOfErrors));
        }

        public override string FormatErrorFooter() {
            return "</ul></div>";
        }

        /// <summary>
        /// Opens the list item with the exception's bare type name in bold, e.g.
        /// "&lt;b&gt;IOException:&lt;/b&gt; ", and the formatted exception text follows from
        /// FormatError.
        /// </summary>
        public override string FormatBeginError(Exception exception) {
            return string.Format("<li><b>{0}:</b> ", exception.GetType().Name);
        }

        public override string FormatEndError(Exception exception) {
            return "</li>";
        }

        public override string FormatNoWarnings() {
            return String.Format("<{0}>{1}</{0}>", headerTag, base.FormatNoWarnings());
        }

        public override string FormatWarningHeader(int nrOfErrors) {
            return String.Format("<{0}>{1}</{0}><div><ul>", headerTag, base.FormatWarningHeader(nrOfErrors));
        }

        public override string FormatWarningFooter() {
            return "</ul></div>";
        }

        public override string FormatBeginWarning(object message) {
            return "<li>";
        }

        public override string FormatEndWarning(object message) {
            return "</li>";
        }

        /// <summary>
        /// Reporter emits this inside the still open li of the outer exception, so inner exceptions
        /// nest as a sub-list under the one that wraps them.
        /// </summary>
        public override string FormatSubErrorHeader() {
            return "<ul>";
        }

        public override string FormatSubErrorFooter() {
            return "</ul>";
        }
    }
}
