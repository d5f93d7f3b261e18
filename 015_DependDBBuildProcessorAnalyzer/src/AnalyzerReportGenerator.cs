#region using
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using DependDB.Analyzer;
using DependDB.BuildProcessor.Base;
using DependDB.BuildProcessor.Base.ReportGenerators;
using DependDB.Util;
using DependDB.Xml.Report;
using TalkBack.Brokers;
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

        /// <summary>
        /// The message sender the build processor exports; the analyzer reports through it.
        /// </summary>
        [Import(typeof(IMessageSender))]
        private IMessageSender MessageSender { get; set; }

        #region Overrides of ReportGenerator
        /// <summary>
        /// Generates a dependency report for the given project assemblies.
        /// </summary>
        /// <returns>The dependency report.</returns>
        protected override DependencyReport ExecuteInternal(IEnumerable<FileInfo> projectAssemblies, IEnumerable<DirectoryInfo> referencedAssemblyDirectories, string projectRoot)
        {
            return new global::DependDB.Analyzer.Analyzer(AssemblyNameFilter, MessageSender).Analyze(projectAssemblies, referencedAssemblyDirectories, projectRoot);
        }
        #endregion
    }
}
