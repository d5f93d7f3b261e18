// Stand-in for OpenPop.NET's MIME message (no registry serves it), written from DependDB's callers:
// a downloaded mail, its headers and its attachments, parsed by MimeKit.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MimeKit;
using OpenPop.Mime.Header;

namespace OpenPop.Mime
{
    public class Message
    {
        private readonly MimeMessage _message;

        internal Message(MimeMessage message)
        {
            _message = message;
            Headers = new MessageHeader(message.Headers);
        }

        public MessageHeader Headers { get; private set; }

        /// <summary>
        /// The attachments in the order the mail holds them.
        /// </summary>
        public List<MessagePart> FindAllAttachments()
        {
            return _message.Attachments.OfType<MimePart>().Select(part => new MessagePart(part)).ToList();
        }
    }

    public class MessagePart
    {
        internal MessagePart(MimePart part)
        {
            using (var body = new MemoryStream())
            {
                part.Content.DecodeTo(body);
                Body = body.ToArray();
            }
        }

        /// <summary>
        /// The decoded content (base64 and quoted-printable undone).
        /// </summary>
        public byte[] Body { get; private set; }
    }
}
