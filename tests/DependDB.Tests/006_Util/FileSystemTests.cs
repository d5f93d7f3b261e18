/*
 * Tests directory enumeration by regex or predicate, wildcard path expansion, relative source
 * paths, and the cached file downloader. Each test instance builds its own temporary tree in the
 * constructor and deletes it in Dispose. The download test serves requests from a local
 * HttpListener on a background thread and counts them.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DependDB.Util;
using Xunit;

namespace DependDB.Tests.Util
{
    public class FileSystemTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance gives each test its own folder, so tests running at the same
        /// time do not share files.
        /// </summary>
        readonly string _root = Path.Combine(Path.GetTempPath(), "DependDB.Tests.006." + Guid.NewGuid().ToString("N"));

        public FileSystemTests()
        {
            // The tree is a1.txt, b2.txt and c.log in the root, x.cs in sub1, and y.cs and z.txt
            // in sub2. Each file holds its relative name as its content.
            foreach (var file in new[] { "a1.txt", "b2.txt", "c.log", "sub1/x.cs", "sub2/y.cs", "sub2/z.txt" })
            {
                // For the top-level files this creates the root folder itself.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(_root, file)));
                File.WriteAllText(Path.Combine(_root, file), file);
            }
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        [Fact]
        public void DirectoryEnumerator_MatchesTheSelectedPartOfEachPath()
        {
            // The pattern is matched against the part of the path chosen by the selector, here the
            // file name: a1.txt and b2.txt match, while c.log does not.
            var names = DirectoryEnumerator.EnumerateRegex(_root, @"^[a-z]\d\.txt$", Path.GetFileName).Select(Path.GetFileName);
            Assert.Equal(new[] { "a1.txt", "b2.txt" }, names.OrderBy(n => n));

            // Searching all folders still yields only a1 and b2, because z.txt has no digit after
            // its letter.
            var groups = DirectoryEnumerator.EnumerateRegexAndIncludeGroups(_root, @"([a-z])(\d)\.txt$", Path.GetFileName, SearchOption.AllDirectories);
            Assert.Equal(new[] { "a1", "b2" }, groups.Select(g => g[1].Value + g[2].Value).OrderBy(n => n));

            var all = DirectoryEnumerator.EnumerateWhere(_root, f => f.EndsWith(".cs"), SearchOption.AllDirectories);
            Assert.Equal(new[] { "x.cs", "y.cs" }, all.Select(Path.GetFileName).OrderBy(n => n));
        }

        [Fact]
        public void ExpandPathWildcardsForPaths_ExpandsEachSegmentAndFollowsParentDirectories()
        {
            var sep = Path.DirectorySeparatorChar;
            // In the first pattern "*" expands the folder segment and "*.cs" the file segment,
            // which gives sub1/x.cs and sub2/y.cs. The second pattern goes into sub1 and back up
            // with "..", where "?1.txt" matches a1.txt but not b2.txt.
            var patterns = new[] { _root + sep + "*" + sep + "*.cs", _root + sep + "sub1" + sep + ".." + sep + "?1.txt" };

            var paths = PathUtility.ExpandPathWildcardsForPaths(patterns).ToList();

            // The order within the first pattern's matches is not fixed, so those two are sorted.
            // a1.txt must come third, as a path without the "sub1/.." part.
            Assert.Equal(new[] { Path.Combine(_root, "sub1", "x.cs"), Path.Combine(_root, "sub2", "y.cs"), Path.Combine(_root, "a1.txt") },
                         paths.Take(2).OrderBy(p => p).Concat(paths.Skip(2)));
        }

        [Fact]
        public void GetRelativeSourceFilePath_KeepsFilesOfASiblingFolderOutsideTheRoot()
        {
            Assert.Equal("Lib/A.cs", PathUtility.GetRelativeSourceFilePath("/src/App", "/src/App/Lib/A.cs"));
            // "/src/AppTests" begins with the same text as "/src/App" but is a sibling folder, so
            // the expected result is an empty string and not "Tests/A.cs".
            Assert.Equal("", PathUtility.GetRelativeSourceFilePath("/src/App", "/src/AppTests/A.cs"));
        }

        [Fact]
        public void FileDownloader_DownloadsEachUrlOnceIntoTheTempFolder()
        {
            // Port 0 lets the system choose a free port. The probe is stopped at once so that the
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            var requests = 0;
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                // Each request is answered with "content of " and the request path, and the
                // request is counted. GetContext throws once the listener is closed at the end of
                // the using block, and the catch ends the loop.
                var server = new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            var context = listener.GetContext();
                            Interlocked.Increment(ref requests);
                            var body = Encoding.UTF8.GetBytes("content of " + context.Request.Url.AbsolutePath);
                            context.Response.OutputStream.Write(body, 0, body.Length);
                            context.Response.Close();
                        }
                    }
                    catch (Exception) { }
                }) { IsBackground = true };
                server.Start();
                var fileName = "DependDB.Tests." + Guid.NewGuid().ToString("N") + ".txt";

                var path = FileDownloader.Download(prefix + "config.xml", fileName, true);
                try
                {
                    Assert.Equal(Path.Combine(Path.GetTempPath(), fileName), path);
                    Assert.Equal("content of /config.xml", File.ReadAllText(path));
                    Assert.True(File.GetAttributes(path).HasFlag(FileAttributes.ReadOnly));
                    // The same URL with another file name must return the first path without a new
                    // request, so requests stays at 1.
                    Assert.Equal(path, FileDownloader.Download(prefix + "config.xml", "other.txt", true));
                    Assert.Equal(1, requests);
                }
                finally
                {
                    // Clearing in finally removes the downloaded read-only file even when an
                    // assertion fails, and 373 checks that it is gone.
                    FileDownloader.ClearDownloadCache();
                }
                Assert.False(File.Exists(path));
            }
        }
    }
}
