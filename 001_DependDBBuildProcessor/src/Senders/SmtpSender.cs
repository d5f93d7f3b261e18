/*
 * Emails a dependency package as a single attachment to the configured To and Cc addresses. The
 * attachment is gzip-compressed or plain XML according to Compress, and the subject gets a UTC
 * timestamp appended.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using DependDB.BuildProcessor.Base;
using DependDB.BuildProcessor.Base.Senders;
using DependDB.Util.Email;
using DependDB.Xml.Package;
using DependDB.Xml.Util;

namespace DependDB.BuildProcessor.Senders
{
	/// <summary>
	/// A <see cref="ISender"/> for writing results (<see cref="DependencyPackage"/>) out via email.
	/// </summary>
	[Export(typeof(ISender))]
	[BuildProcessorPartMetadata("SmtpSender")]
	public class SmtpSender : Sender
	{
		[Parameter("toAddresses")]
		public string ToAddresses { get; set; }

		[Parameter("ccAddresses")]
		public string CcAddresses { get; set; }

		[Parameter("attachmentName")]
		public string AttachmentName { get; set; }

		[Parameter("mailSubject")]
		public string MailSubject { get; set; }

		public override void SendResults(DependencyPackage xml)
		{
			Mail mail = new Mail();
			mail.AddTo(ToAddresses);
			mail.AddCc(CcAddresses);
			// The current UTC date and time are appended to the configured subject, and the body
			// repeats the whole subject.
			mail.Subject = MailSubject + " (" + DateTime.Now.ToUniversalTime().ToLongDateString() + " " + DateTime.Now.ToUniversalTime().ToLongTimeString() + ")";
			mail.Body = mail.Subject;

			// This stream is not disposed in this method; it is handed to AddAttachment together
			// with the true flag.
			Stream dataStream = (Compress ? xml.SerializeToStreamWithCompression() : xml.SerializeToStream());

			// The MIME type follows the same Compress choice as the stream, so gzip data is
			// labelled application/x-gzip and plain output text/xml.
			string contentType = (Compress ? "application/x-gzip" : "text/xml");

			mail.AddAttachment(AttachmentName, dataStream, contentType, true);

			mail.Send();
		}
	}
}
