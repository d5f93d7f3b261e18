/*
 * Wraps one MailMessage that callers fill with a subject, a body, To and CC addresses and
 * attachments before calling Send. Adding an address builds a MailAddress and skips it if an equal
 * one is already there. Send does nothing unless at least one To or CC address exists.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;

namespace DependDB.Util.Email {
	public class Mail {
		// UTF-8 (without byte order mark) is sent base64-encoded in lines of 76, so a body on one long
		// line (an HTML report) stays within SMTP's limit of 1000 characters a line.
		private readonly MailMessage _message = new MailMessage { BodyEncoding = new UTF8Encoding(false) };

		public string Subject {
			get { return _message.Subject; }
			set { _message.Subject = value; }
		}

		public string Body {
			get { return _message.Body; }
			set { _message.Body = value; }
		}

		public bool UseHtmlBody {
			get { return _message.IsBodyHtml; }
			set { _message.IsBodyHtml = value; }
		}

		public bool HasRecipients {
			get { return _message.To.Any() || _message.CC.Any(); }
		}

		public IEnumerable<string> ToRecipients {
			get { return _message.To.Select(m => m.Address); }
		}

		public IEnumerable<string> CcRecipients {
			get { return _message.CC.Select(m => m.Address); }
		}

		public void AddTo(string email) {
			// The MailAddress constructor throws FormatException for text that is not an address,
			// so bad input fails here and not at Send.
			MailAddress address = new MailAddress(email);
			if(!_message.To.Contains(address)) {
				_message.To.Add(address);
			}
		}

		public void AddTo(IEnumerable<string> emails) {
			// Null, empty and whitespace entries are skipped, so a list with blanks can be passed
			// straight in.
			emails = emails.Where(e => !string.IsNullOrWhiteSpace(e));
			foreach(string email in emails) {
				AddTo(email);
			}
		}

		public void AddCc(string email) {
			MailAddress address = new MailAddress(email);
			if(!_message.CC.Contains(address)) {
				_message.CC.Add(address);
			}
		}

		public void AddCc(IEnumerable<string> emails) {
			emails = emails.Where(e => !string.IsNullOrWhiteSpace(e));
			foreach(string email in emails) {
				AddCc(email);
			}
		}

		public void AddAttachment(string name, Stream stream, string mimeType, bool resetStream = true) {
			if(resetStream) {
				// A stream that was just written is left at its end, and seeking back lets the
				// attachment read all of it; the stream must support seeking when resetStream is
				// true.
				stream.Seek(0, SeekOrigin.Begin);
			}
			_message.Attachments.Add(new Attachment(stream, name, mimeType));
		}

		public void Send() {
			// With neither To nor CC recipients, nothing is sent and no error is raised.
			if(!HasRecipients) {
				return;
			}
			// The parameterless SmtpClient takes its host and port from the application's mail
			// settings.
			using(SmtpClient client = new SmtpClient()) {
				client.Send(_message);
			}
		}
	}
}
