/*
 * Downloads each URI to a free path under the temp directory and remembers the path, so later
 * calls with that URI return it without downloading until ClearDownloadCache deletes the files and
 * forgets them. The transfer runs in a separate AppDomain, created on first use and then reused,
 * through a MarshalByRefObject proxy. One lock on the path dictionary covers downloading and
 * clearing, so these run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;

namespace DependDB.Util
{
    public static class FileDownloader
    {
        private static readonly Dictionary<string, string> s_downloadedFiles = new Dictionary<string, string>();
        private static AppDomain s_domain;

        public static string Download(string uriString, string filePath, bool makeReadOnly)
        {
            lock (s_downloadedFiles)
            {
                if (s_downloadedFiles.ContainsKey(uriString))
                    return s_downloadedFiles[uriString];

                if (s_domain == null)
                    s_domain = AppDomain.CreateDomain("DependDB.VisualStudioIntegration.DownloadDomain");

                string tempDirectoryPath = Path.GetTempPath();
                string fileName = Path.GetFileNameWithoutExtension(filePath);
                string fileExtension = Path.GetExtension(filePath);
                int i = 0;
                string possibleFilePath = Path.Combine(tempDirectoryPath, fileName + fileExtension);
                // If <temp>\name.ext exists, tries <temp>\1\name.ext, then <temp>\2\name.ext and
                // so on, until a path is free.
                while (File.Exists(possibleFilePath))
                {
                    ++i;
                    possibleFilePath = Path.Combine(tempDirectoryPath, i.ToString(CultureInfo.InvariantCulture), fileName + fileExtension);
                }

                Directory.CreateDirectory(Path.GetDirectoryName(possibleFilePath));

                string downloaderCodeBase = new Uri(typeof(Downloader).Assembly.CodeBase).LocalPath;
                // The assembly is loaded into s_domain and a proxy is returned, so Download runs
                // in that domain.
                var instance = (Downloader)s_domain.CreateInstanceFromAndUnwrap(downloaderCodeBase, typeof(Downloader).FullName);
                instance.Download(uriString, possibleFilePath);

                if (makeReadOnly)
                    File.SetAttributes(possibleFilePath, FileAttributes.ReadOnly);

                s_downloadedFiles.Add(uriString, possibleFilePath);
                return possibleFilePath;
            }
        }

        public static void ClearDownloadCache()
        {
            lock (s_downloadedFiles)
            {
                foreach (string fileName in s_downloadedFiles.Values)
                {
                    // Read-only files must be given Normal attributes before File.Delete can
                    // remove them.
                    File.SetAttributes(fileName, FileAttributes.Normal);
                    File.Delete(fileName);
                }
                s_downloadedFiles.Clear();
            }
        }

        private class Downloader : MarshalByRefObject
        {
            private static readonly object s_lock = new object();

            public void Download(string uri, string fileName)
            {
                var client = new WebClient { UseDefaultCredentials = true };
                // s_lock is static, so within the download domain the protocol change and the
                // transfer happen one at a time.
                lock (s_lock)
                {
                    // Use the TLS versions enabled by the platform, without SSL 3.0
                    ServicePointManager.SecurityProtocol &= ~SecurityProtocolType.Ssl3;
                    client.DownloadFile(uri, fileName);
                }
            }
        }
    }
}
