// Stand-in for OpenPop.NET's POP3 client (no registry serves it), written from DependDB's callers
// (004 PopDataProvider, PopHelper, PopEnumerator): the session work is done by MailKit's Pop3Client.
using System;
using MailKit.Security;
using OpenPop.Mime;
using OpenPop.Mime.Header;

namespace OpenPop.Pop3
{
    /// <summary>
    /// One POP3 session. Message numbers start at 1. Deletions take effect when the session ends
    /// cleanly (QUIT), which Dispose does.
    /// </summary>
    public class Pop3Client : IDisposable
    {
        private readonly MailKit.Net.Pop3.Pop3Client _client = new MailKit.Net.Pop3.Pop3Client();

        /// <summary>
        /// TLS is used where the port (995) or the server (STLS) offers it, plain text otherwise.
        /// </summary>
        public void Connect(string hostname, int port)
        {
            _client.Connect(hostname, port, SecureSocketOptions.Auto);
        }

        public void Authenticate(string username, string password)
        {
            _client.Authenticate(username, password);
        }

        public int GetMessageCount()
        {
            return _client.GetMessageCount();
        }

        public MessageHeader GetMessageHeaders(int messageNumber)
        {
            return new MessageHeader(_client.GetMessageHeaders(messageNumber - 1));
        }

        public Message GetMessage(int messageNumber)
        {
            return new Message(_client.GetMessage(messageNumber - 1));
        }

        public void DeleteMessage(int messageNumber)
        {
            _client.DeleteMessage(messageNumber - 1);
        }

        public void Dispose()
        {
            if (_client.IsConnected)
            {
                _client.Disconnect(true);
            }
            _client.Dispose();
        }
    }
}
