// Stand-in for OpenPop.NET's message header (no registry serves it), written from DependDB's callers:
// the Message-ID of a mail, read from its MimeKit header list.
using MimeKit;
using MimeKit.Utils;

namespace OpenPop.Mime.Header
{
    public class MessageHeader
    {
        internal MessageHeader(HeaderList headers)
        {
            string messageId = headers[HeaderId.MessageId];
            MessageId = messageId == null ? null : MimeUtils.ParseMessageId(messageId);
        }

        /// <summary>
        /// The Message-ID without its angle brackets; null when the mail has none.
        /// </summary>
        public string MessageId { get; private set; }
    }
}
