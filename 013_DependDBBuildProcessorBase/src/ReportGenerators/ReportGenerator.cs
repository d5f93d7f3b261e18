/*
 * Base for report generators: Execute runs the subclass's ExecuteInternal with the process working
 * directory moved into a ReportGenerators subfolder of the current one, then moves back. The
 * change is process-wide, so every relative path resolved during the run, including in subclasses,
 * resolves inside that subfolder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using DependDB.Xml.Report;

namespace DependDB.BuildProcessor.Base.ReportGenerators
{
    public abstract class ReportGenerator : Part, IReportGenerator
    {
        protected abstract DependencyReport ExecuteInternal(IEnumerable<FileInfo> projectAssemblies, IEnumerable<DirectoryInfo> referencedAssemblyDirectories, string projectRoot);

        public override string Type
        {
            get { return "reportGenerator"; }
        }

        protected void EnterTaskDirectory()
        {
            // Appends to whatever the current directory is, so C:\build becomes
            // C:\build\ReportGenerators; if that folder is missing, setting the directory throws.
            Environment.CurrentDirectory = Path.Combine(Environment.CurrentDirectory, "ReportGenerators");
        }

        protected void LeaveTaskDirectory()
        {
            // Goes up one level instead of restoring a saved path, so every Enter must be paired
            // with one Leave.
            Environment.CurrentDirectory = Directory.GetParent(Environment.CurrentDirectory).FullName;
        }

        public DependencyReport Execute(IEnumerable<FileInfo> projectAssemblies, IEnumerable<DirectoryInfo> referencedAssemblyDirectories, string projectRoot)
        {
            // The working directory switches to the ReportGenerators subfolder while the subclass
            // runs. If ExecuteInternal throws, the directory it started from is set back.
            string directory = Environment.CurrentDirectory;
            EnterTaskDirectory();
            DependencyReport report;
            try
            {
                report = ExecuteInternal(projectAssemblies, referencedAssemblyDirectories, projectRoot);
            }
            catch
            {
                Environment.CurrentDirectory = directory;
                throw;
            }
            LeaveTaskDirectory();
            return report;
        }
    }
}
