/*
 * Contract for filling source file and line details into a dependency package from project
 * assemblies, reference directories and the project root.
 */
using System.Collections.Generic;
using System.IO;
using DependDB.Xml;
using DependDB.Xml.Package;
using DependDB.Util;
namespace DependDB.SourceLocator
{
    public interface ISourceLocator
    {
        /// <summary>
        /// Run this!
        /// </summary>
        DependencyPackage Run(DependencyPackage package, IEnumerable<FileInfo> projectAssemblyPaths, IEnumerable<DirectoryInfo> referencesDirectories, string projectRoot);
    }
}
