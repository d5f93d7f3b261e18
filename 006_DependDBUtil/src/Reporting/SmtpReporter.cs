/*
 * Delivers the report as an email: the constructor sets the To and Cc recipients and the HTML
 * flag, and SendReportInternal sets subject and body, then sends. Attachment streams are kept in a
 * list so that disposing the reporter closes them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DependDB.Util.Email;

namespace DependDB.Util.Reporting {
    public class SmtpReporter<T> : Reporter<T> where T : IReportFormatter
    {
        private readonly Mail _mail;
        private readonly List<Stream> _attachmentStreams = new List<Stream>();

        public SmtpReporter(Func<IEnumerable<object>, IEnumerable<Exception>, string> titleFunc, T formatter, IEnumerable<string> toAddresses, IEnumerable<string> ccAddresses, bool htmlMail = false)
            : base(titleFunc, formatter) {
            _mail = new Mail { UseHtmlBody = htmlMail };
            _mail.AddTo(toAddresses);
            _mail.AddCc(ccAddresses);
        }

        public bool HasRecipients {
            get { return _mail.HasRecipients; }
        }

        public IEnumerable<string> ToRecipients {
            get { return _mail.ToRecipients; }
        }

        public IEnumerable<string> CcRecipients {
            get { return _mail.CcRecipients; }
        }

        protected override void SendReportInternal(string title, string report) {
            // Reuses the same mail object, so a repeated send overwrites subject and body but
            // keeps the recipients and attachments.
            _mail.Subject = title;
            _mail.Body = report;
            _mail.Send();
        }

        public void AddAttachment(string name, Stream stream, string mimeType) {
            // The stream is passed to the mail and also recorded here, so DisposeResources closes
            // it.
            _attachmentStreams.Add(stream);
            _mail.AddAttachment(name, stream, mimeType, true);
        }

        protected override void DisposeResources() {
            foreach (Stream s in _attachmentStreams) {
                s.Close();
                s.Dispose();
            }
        }
    }
}
