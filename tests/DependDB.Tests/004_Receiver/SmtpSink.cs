using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace DependDB.Tests.Receiver
{
    /// <summary>
    /// A minimal SMTP server on 127.0.0.1:2526 (the mail settings of the test App.config) that keeps
    /// the text of each mail it is sent. (Mono's SmtpClient ignores the pickup-directory setting.)
    /// </summary>
    public sealed class SmtpSink : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 2526);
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
            _listener.BeginAcceptTcpClient(Accept, null);
            using (client)
            using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
            using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                writer.WriteLine("220 localhost");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string command = line.Split(' ')[0].ToUpperInvariant();
                    if (command == "QUIT")
                        break;
                    if (command == "DATA")
                    {
                        writer.WriteLine("354 end with a dot");
                        var mail = new StringBuilder();
                        while ((line = reader.ReadLine()) != null && line != ".")
                            mail.AppendLine(line);
                        Mails.Enqueue(mail.ToString());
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
