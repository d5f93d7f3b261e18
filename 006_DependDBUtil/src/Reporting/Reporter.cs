/*
 * Collects errors and warnings during a run and, on SendReport, turns them into one text through
 * the formatter, then hands title and text to a subclass for delivery. The title comes from a
 * function evaluated at send time over the collected warnings and errors, so it can reflect their
 * counts. Nothing clears the collected items, so a second SendReport repeats everything gathered
 * so far. Dispose calls DisposeResources, where subclasses release what they hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DependDB.Util.Reporting {
    public abstract class Reporter<T> : IReporter<T>, IReporter, IDisposable where T : IReportFormatter
    {
        private readonly List<Exception> _errors = new List<Exception>();
        private readonly List<object> _warnings = new List<object>();
        private readonly Func<IEnumerable<object>, IEnumerable<Exception>, string> _titleFunc;

        public T Formatter { get; private set; }

        protected Reporter(string title, T formatter) {
            Formatter = formatter;
            // Wraps the fixed title in a function that ignores both lists.
            _titleFunc = (w, e) => title;
        }

        protected Reporter(Func<IEnumerable<object>, IEnumerable<Exception>, string> titleFunc, T formatter) {
            Formatter = formatter;
            _titleFunc = titleFunc;
        }

        public void ReportWarning(object message) {
            _warnings.Add(message);
        }

        public void ReportError(Exception ex) {
            _errors.Add(ex);
        }

        public void SendReport() {
            // The title function runs before the report is formatted, and both see the same lists.
            SendReportInternal(_titleFunc(_warnings, _errors), FormatReport());
        }

        public bool HasErrors {
            get { return Errors.Any(); }
        }

        public IEnumerable<Exception> Errors {
            get { return _errors; }
        }

        public bool HasWarnings {
            get { return Warnings.Any(); }
        }

        public IEnumerable<object> Warnings {
            get { return _warnings; }
        }

        protected abstract void SendReportInternal(string title, string report);

        /// <summary>
        /// Writes one exception and, recursively, its InnerException chain; each inner level sits
        /// between the sub-error header and footer before the outer end marker, so the output nests
        /// as outer begin, sub-header, inner begin, inner end, sub-footer, outer end.
        /// </summary>
        private void FormatError(StringBuilder sb, Exception exception) {
            sb.Append(Formatter.FormatBeginError(exception));
            sb.Append(Formatter.FormatError(exception));
            if (exception.InnerException != null) {
                sb.Append(Formatter.FormatSubErrorHeader());
                FormatError(sb, exception.InnerException);
                sb.Append(Formatter.FormatSubErrorFooter());
            }
            sb.Append(Formatter.FormatEndError(exception));
        }

        /// <summary>
        /// The order is fixed: header, then the errors section or the no-errors text, then the
        /// warnings section or the no-warnings text, then the footer. Each section header receives
        /// the item count, which is at least one at that point.
        /// </summary>
        private string FormatReport() {
            var sb = new StringBuilder();
            sb.Append(Formatter.FormatHeader());

            if (_errors.Count > 0) {
                sb.Append(Formatter.FormatErrorHeader(_errors.Count));
                foreach (Exception err in _errors)
                    FormatError(sb, err);
                sb.Append(Formatter.FormatErrorFooter());
            }
            else
                sb.Append(Formatter.FormatNoErrors());

            if (_warnings.Count > 0) {
                sb.Append(Formatter.FormatWarningHeader(_warnings.Count));
                foreach (object warn in _warnings) {
                    sb.Append(Formatter.FormatBeginWarning(warn));
                    sb.Append(Formatter.FormatWarning(warn));
                    sb.Append(Formatter.FormatEndWarning(warn));
                }
                sb.Append(Formatter.FormatWarningFooter());
            }
            else
                sb.Append(Formatter.FormatNoWarnings());

            sb.Append(Formatter.FormatFooter());

            return sb.ToString();
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~Reporter() {
            // The finalizer passes false, which skips DisposeResources, so resources are released
            // only by an explicit Dispose.
            Dispose(false);
        }

        private void Dispose(bool disposing) {
            if (disposing) {
                DisposeResources();
            }
        }

        protected virtual void DisposeResources() {
        }
    }
}
