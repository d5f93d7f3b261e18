/*
 * Contract for parts that build a dependency report from project assemblies, referenced assembly
 * directories and a project root.
 */
using System.Collections.Generic;
using System.IO;
using DependDB.Xml.Report;

namespace DependDB.BuildProcessor.Base.ReportGenerators
{
    public interface IReportGenerator : IPart
    {
        DependencyReport Execute(IEnumerable<FileInfo> projectAssemblies, IEnumerable<DirectoryInfo> referencedAssemblyDirectories, string projectRoot);
    }
}
