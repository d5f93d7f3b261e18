/*
 * The test empties the dovecot maildir, drops in one mail with only a text part and one carrying a
 * gzip-compressed, base64-encoded DependencyPackage, then asks PopDataProvider for a single
 * package. It checks that the package mail is the one returned, with its Message-ID as DeleteTag
 * and a UniqueId that starts with that Message-ID and an underscore. It then checks that Delete
 * removes that mail and leaves the plain one in the maildir.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using DependDB.Receiver.DataProviders.Pop;
using Xunit;

namespace DependDB.Tests.Receiver
{
    /// <summary>
    /// Takes mails from the dovecot mailbox of 004_Receiver/dovecot.conf (127.0.0.1:1110, the pop*
    /// settings of the test App.config), whose maildir the test writes the mails into.
    /// </summary>
    public class PopDataProviderTests
    {
        private const string Maildir = "/tmp/dependdb-pop3/mail";

        /// <summary>
        /// The mailbox may keep a mail in new or in cur, so both folders are read to count every
        /// mail still present.
        /// </summary>
        private static string[] Mails()
        {
            return Directory.GetFiles(Path.Combine(Maildir, "new")).Concat(Directory.GetFiles(Path.Combine(Maildir, "cur")))
                .Select(File.ReadAllText).ToArray();
        }

        /// <summary>
        /// With a null attachment the mail has only its text/plain part. Otherwise a base64 gzip
        /// part named package.xml.gz follows, inside the same boundary "b". The file name starts
        /// with UTC ticks, so repeated deliveries get distinct maildir names.
        /// </summary>
        private static void Deliver(string messageId, string attachment)
        {
            string mail = "From: builds@localhost\r\nTo: dependdb@localhost\r\nSubject: DependDB package\r\nMessage-ID: <" + messageId + ">\r\n"
                          + "MIME-Version: 1.0\r\nContent-Type: multipart/mixed; boundary=b\r\n\r\n--b\r\nContent-Type: text/plain\r\n\r\nDependDB package\r\n"
                          + (attachment == null ? "" : "--b\r\nContent-Type: application/x-gzip; name=package.xml.gz\r\nContent-Transfer-Encoding: base64\r\n"
                                                       + "Content-Disposition: attachment; filename=package.xml.gz\r\n\r\n" + attachment + "\r\n")
                          + "--b--\r\n";
            File.WriteAllText(Path.Combine(Maildir, "new", DateTime.UtcNow.Ticks + "." + messageId), mail);
        }

        [Fact]
        public void ReceivesThePackageOfAMailAndDeletesTheMailSkippingAMailWithoutPackage()
        {
            // Clearing both folders lets Single() and Mails() further down see only the two mails
            // of this run.
            foreach (string file in Directory.GetFiles(Path.Combine(Maildir, "new")).Concat(Directory.GetFiles(Path.Combine(Maildir, "cur"))))
                File.Delete(file);
            // A fresh token keeps the project name and both Message-IDs apart from mails of any
            // earlier run.
            string u = Guid.NewGuid().ToString("N");
            var gzip = new MemoryStream();
            // The GZipStream must be disposed before gzip.ToArray() is read, or the compressed
            // data is incomplete.
            using (var stream = new GZipStream(gzip, CompressionMode.Compress))
            {
                byte[] package = Encoding.UTF8.GetBytes("<DependencyPackage xmlns='http://priletor.eu/1.1/DepXML' notificationToAddresses='dev@localhost'>"
                                                        + "<Project name='Pop" + u + "' branch='trunk' version='1.0' /><Assemblies /><Dependencies /></DependencyPackage>");
                stream.Write(package, 0, package.Length);
            }
            // The package-less mail is delivered as well, so Receive has to pass over a mail that
            // holds no package.
            Deliver("text-" + u + "@localhost", null);
            Deliver("package-" + u + "@localhost", Convert.ToBase64String(gzip.ToArray()));

            var provider = new PopDataProvider();
            // At most one package is asked for, and Single() fails unless exactly the package mail
            // comes back.
            var received = provider.Receive(1).Single();
            Assert.Equal("Pop" + u, received.Data.Project.name);
            Assert.Equal("package-" + u + "@localhost", received.DeleteTag);
            Assert.StartsWith("package-" + u + "@localhost_", received.UniqueId);

            provider.Delete(received);
            // The mail without a package stays.
            Assert.Contains("text-" + u, Mails().Single());
        }
    }
}
