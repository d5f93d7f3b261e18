#region using
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using DependDB.Analyzer;
using DependDB.BuildProcessor.Base;
using DependDB.BuildProcessor.Base.ReportGenerators;
using DependDB.Util;
using DependDB.Xml.Report;
#endregion

namespace DependDB.BuildProcessor.Analyzer
{
    /// <summary>
    /// The report generator for generating reference analysis
    /// reports using the DependDB.Analyzer project.
    /// </summary>
    [BuildProcessorPartMetadata("Analyzer")]
    [Export(typeof(IReportGenerator))]
    public class AnalyzerReportGenerator : ReportGenerator
    {
        /// <summary>
        /// Gets or sets the tracked reference filter.
        /// </summary>
        [Parameter("trackedReferenceFilter", Converter = typeof(AssemblyNameFilterConverter))]
        public AssemblyNameFilter AssemblyNameFilter { get; set; }

        #region Overrides of ReportGenerator
        /// <summary>
        /// Generates a dependency report based on the build settings.
        /// </summary>
        /// <returns>The dependency report.</returns>
        public override DependencyReport Generate()
        {
            // The file and directory sequences are lazy LINQ queries, so the FileInfo and
            // DirectoryInfo objects are built only when the analyzer enumerates them, not here.
            var projectAssemblies = BuildGraph.Projects.Select(p => new FileInfo(p.AssemblyPath));
            var referencedAssemblyDirectories = BuildGraph.ReferencedAssemblies.Select(r => new DirectoryInfo(r));
            var projectRoot = BuildGraph.ProjectRoot;
            // The analyzer is created inside the callback because it needs the value
            // ExecuteDependencyTask passes in; the filter and project root are captured from this
            // call.
            return ExecuteDependencyTask(s => new global::DependDB.Analyzer.Analyzer(AssemblyNameFilter, s).Analyze(projectAssemblies, referencedAssemblyDirectories, projectRoot));
        }
        #endregion
    }
}
