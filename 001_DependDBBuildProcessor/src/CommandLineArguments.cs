/*
 * Collects the raw option values that the Mono.Options callbacks in Program.BuildOptionSet write,
 * before they are merged with the configuration file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DependDB.BuildProcessor
{
    public sealed class CommandLineArguments
    {
        public CommandLineArguments()
        {
            ProjectAssemblyFiles          = Enumerable.Empty<FileInfo>();
            ReferencedAssemblyDirectories = Enumerable.Empty<DirectoryInfo>();
        }

        public bool Help { get; set; }
        public string ProjectName { get; set; }
        public string ProjectBranch { get; set; }
        public string ProjectVersion { get; set; }
        /// <summary>
        /// Nullable so BuildSettings can tell an omitted retention option from an explicit 0, and
        /// fall back to the configuration value only in the first case.
        /// </summary>
        public int? RetentionTime { get; set; }
        public string SourceDirectoryRoot { get; set; }
        public string SourceControlUrlTemplate { get; set; }
        public IEnumerable<FileInfo> ProjectAssemblyFiles { get; set; }
        public IEnumerable<DirectoryInfo> ReferencedAssemblyDirectories { get; set; }
    }
}
