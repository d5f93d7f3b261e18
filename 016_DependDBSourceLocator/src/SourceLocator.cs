/*
 * Offers a static entry point that hands a package, project assemblies, reference directories and
 * a project root to one shared locator and returns its result.
 */
using System.Collections.Generic;
using System.IO;
using DependDB.Xml.Package;

namespace DependDB.SourceLocator
{
    public static class SourceLocator
    {
        /// <summary>
        /// Created once and reused by every Locate call.
        /// </summary>
        private static readonly ISourceLocator s_sourceLocator = new CciSourceLocator();

        public static DependencyPackage Locate(DependencyPackage package,
                                               IEnumerable<FileInfo> projectAssemblyPaths,
                                               IEnumerable<DirectoryInfo> referencesDirectories,
                                               string projectRoot)
        {
            return s_sourceLocator.Run(package, projectAssemblyPaths, referencesDirectories, projectRoot);
        }
    }
}
