/*
 * Holds the final run settings that Program.BuildSettings fills from the command line or the
 * configuration file and that Run then reads. Both path sequences start empty, so Any() and
 * enumeration work before anything is assigned.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DependDB.BuildProcessor
{
    internal sealed class BuildProcessorSettings 
    {
        public BuildProcessorSettings()
        {
            ProjectAssemblyFiles          = Enumerable.Empty<FileInfo>();
            ReferencedAssemblyDirectories = Enumerable.Empty<DirectoryInfo>();
        }

        public string ProjectName { get; set; }
        public string ProjectBranch { get; set; }
        public string ProjectVersion { get; set; }
        /// <summary>
        /// The number of days an older project version is kept; it is copied unchanged into the
        /// Project record.
        /// </summary>
        public int RetentionTime { get; set; }
        public string SourceDirectoryRoot { get; set; }
        public string SourceControlUrlTemplate { get; set; }
        public IEnumerable<FileInfo> ProjectAssemblyFiles { get; set; }
        public IEnumerable<DirectoryInfo> ReferencedAssemblyDirectories { get; set; }
        public IEnumerable<string> ToEmailAddresses { get; set; }
        public IEnumerable<string> CcEmailAddresses { get; set; }
    }
}
