/*
 * Report generator base for subclasses that produce one XML string, which is deserialized with
 * schema validation into a DependencyReport, with schema problems reported as warnings, and then
 * passed to the ModifyReport hook.
 */
using System.Collections.Generic;
using System.IO;
using DependDB.Xml.Builders;
using DependDB.Xml.Report;
using DependDB.Xml.Util;

namespace DependDB.BuildProcessor.Base.ReportGenerators
{
    public abstract class StringReturningReportGenerator : ReportGenerator
    {
        protected abstract string ExecuteAndReturnString(IEnumerable<FileInfo> projectAssemblies, IEnumerable<DirectoryInfo> referencedAssemblyDirectories);

        protected override DependencyReport ExecuteInternal(IEnumerable<FileInfo> projectAssemblies, IEnumerable<DirectoryInfo> referencedAssemblyDirectories, string projectRoot)
        {
            var xmlString = ExecuteAndReturnString(projectAssemblies, referencedAssemblyDirectories);
            // The directory steps back out of ReportGenerators for deserialization, then re-enters
            // so that Execute's final LeaveTaskDirectory returns to the starting folder.
            LeaveTaskDirectory();

            var report = SerializationHelper.DeserializeWithValidation<DependencyReport>(new StringReader(xmlString), SchemaType.Report, s => Out.Warn(this, "in XML schema: " + s));
            
            EnterTaskDirectory();
            ModifyReport(report, projectAssemblies, referencedAssemblyDirectories);
            return report;
        }

        protected virtual void ModifyReport(DependencyReport report, IEnumerable<FileInfo> projectAssemblies, IEnumerable<DirectoryInfo> referencedAssemblyDirectories) { }
    }
}
