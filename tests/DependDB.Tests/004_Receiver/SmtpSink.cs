/*
 * A minimal SMTP server that replies to each command line and keeps the body of each accepted DATA
 * section in Mails, with its base64 text parts decoded. The constructor starts the listener and
 * the first asynchronous accept. Each Accept callback first starts the next accept and then serves
 * its own client until QUIT or until the stream ends. Dispose stops the listener, and a pending
 * callback that then gets ObjectDisposedException returns without serving anything.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace DependDB.Tests.Receiver
{
    /// <summary>
    /// A minimal SMTP server on 127.0.0.1:2526 (the mail settings of the test App.config) that keeps
    /// the text of each mail it is sent, its base64 text parts decoded. (Mono's SmtpClient ignores the
    /// pickup-directory setting.) Like a strict server it refuses a mail with a line over 1000 characters.
    /// </summary>
    public sealed class SmtpSink : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 2526);
        /// <summary>
        /// Accept callbacks run on thread-pool threads while the test reads mails, so the queue has
        /// to be a concurrent one.
        /// </summary>
        public readonly ConcurrentQueue<string> Mails = new ConcurrentQueue<string>();

        public SmtpSink()
        {
            _listener.Start();
            _listener.BeginAcceptTcpClient(Accept, null);
        }

        private void Accept(IAsyncResult result)
        {
            TcpClient client;
            try
            {
                client = _listener.EndAcceptTcpClient(result);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            // The next accept is started before this client is served, so another connection can
            // be taken while this one is open; without it only the first connection would ever be
            // answered.
            _listener.BeginAcceptTcpClient(Accept, null);
            // The writer sends CRLF line ends as SMTP requires, and AutoFlush makes each reply
            // reach the client before the next read blocks.
            using (client)
            using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
            using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                writer.WriteLine("220 localhost");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Only the first word counts, in upper case: "mail FROM:<x>" gives MAIL. Every
                    // command other than QUIT and DATA simply gets "250 ok".
                    string command = line.Split(' ')[0].ToUpperInvariant();
                    if (command == "QUIT")
                        break;
                    if (command == "DATA")
                    {
                        writer.WriteLine("354 end with a dot");
                        var mail = new StringBuilder();
                        bool tooLong = false;
                        // The body is read up to a line holding only "." or the end of the stream,
                        // even when a long line was already seen, so the next command is read from
                        // the right place.
                        while ((line = reader.ReadLine()) != null && line != ".")
                        {
                            mail.AppendLine(line);
                            // A 1001-character line sets the flag; a line of exactly 1000
                            // characters does not.
                            tooLong |= line.Length > 1000;
                        }
                        if (tooLong)
                        {
                            writer.WriteLine("500 line too long");
                            // Continue skips the "250 ok", so a refused mail gets only the 500
                            // reply and nothing is queued.
                            continue;
                        }
                        // Group 1 is a text Content-Type line followed directly by a base64
                        // transfer-encoding line, any further header lines and the blank line;
                        // group 2 is the run of base64 lines after them. The match is replaced by
                        // the headers and the UTF-8 text, e.g. "SGk=\n" becomes "Hi\n".
                        // Convert.FromBase64String skips the newlines inside the run.
                        Mails.Enqueue(Regex.Replace(mail.ToString(), @"(Content-Type: text/.*\nContent-Transfer-Encoding: base64\n(?:.+\n)*\n)([A-Za-z0-9+/=\n]+)",
                            m => m.Groups[1].Value + Encoding.UTF8.GetString(Convert.FromBase64String(m.Groups[2].Value)) + "\n", RegexOptions.IgnoreCase));
                    }
                    writer.WriteLine("250 ok");
                }
                writer.WriteLine("221 bye");
            }
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
