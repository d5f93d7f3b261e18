/*
 * Report generator base for subclasses that produce several XML strings. Each string is
 * deserialized as a DependencyReport under schema validation, and schema problems go to the output
 * channel as warnings. Each report then passes through the ModifyReport hook, and
 * DependencyReportBuilder merges them all into one report.
 */
using System.Collections.Generic;
using System.IO;
using DependDB.Xml.Builders;
using DependDB.Xml.Report;
using DependDB.Xml.Util;

namespace DependDB.BuildProcessor.Base.ReportGenerators
{
    public abstract class MultiStringReturningReportGenerator : ReportGenerator
    {
        protected abstract IEnumerable<string> ExecuteAndReturnStrings(IEnumerable<FileInfo> projectAssemblies, IEnumerable<DirectoryInfo> referencedAssemblyDirectories);

        protected override DependencyReport ExecuteInternal(IEnumerable<FileInfo> projectAssemblies, IEnumerable<DirectoryInfo> referencedAssemblyDirectories, string projectRoot)
        {
            // Unlike the single-string variant, these strings are parsed while the working
            // directory is still the ReportGenerators folder that Execute entered.
            var xmlStrings = ExecuteAndReturnStrings(projectAssemblies, referencedAssemblyDirectories);

            var reports = new List<DependencyReport>();
            foreach (var xmlString in xmlStrings)
            {
                var report = SerializationHelper.DeserializeWithValidation<DependencyReport>(new StringReader(xmlString), SchemaType.Report, s => Out.Warn(this, "in XML schema: " + s));
                ModifyReport(report, projectAssemblies, referencedAssemblyDirectories);
                reports.Add(report);
            }

            return MergeReports(reports);
        }

        private DependencyReport MergeReports(IEnumerable<DependencyReport> reports)
        {
            return new DependencyReportBuilder()
                .AddReports(reports)
                .ToXml();
        }

        /// <summary>
        /// The default does nothing; an override can edit each report in place before the merge.
        /// </summary>
        protected virtual void ModifyReport(DependencyReport report, IEnumerable<FileInfo> projectAssemblies, IEnumerable<DirectoryInfo> referencedAssemblyDirectories) { }
    }
}
