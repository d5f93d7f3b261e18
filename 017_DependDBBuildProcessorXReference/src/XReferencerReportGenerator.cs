/*
 * Runs an external cross-referencing console program once for each distinct directory holding
 * project assemblies, then turns each run's XML output into a report string with an XSLT
 * stylesheet. The reflector, the optional app config file and the ignored assembly names are
 * passed on the command line, each escaped so it survives inside double quotes. ModifyReport then
 * marks each report assembly as this project's or another's by simple name, and trims dependencies
 * to dependents from this project.
 */
namespace DependDB.BuildProcessor.XReferencer {
  using System.Reflection;
    using DependDB.BuildProcessor.Base;
    using System.Collections.Generic;
    using DependDB.BuildProcessor.Base.ReportGenerators;
    using System;
    using System.IO;
    using System.Text.RegularExpressions;
    using Xml;
    using Xml.Report;
  using System.Linq;
    using Util;
    using Saxon.Api;
    using TalkBack;

    [BuildProcessorPartMetadata("XReferencer")]
    [System.ComponentModel.Composition.Export(typeof(IReportGenerator))]
    public class XReferencerReportGenerator : MultiStringReturningReportGenerator {
        [Parameter("reflector")]
        public string Reflector { get; set; }

        [Parameter("appConfig", IsOptional = true)]
        public string AppConfigFileName { get; set; }

        /// <summary>
        /// Filled through IgnoredAssembliesConverter from the parameter's XML, then joined with
        /// semicolons into the -w argument.
        /// </summary>
        [Parameter("ignoredAssemblies", Converter = typeof(IgnoredAssembliesConverter))]
        public IEnumerable<string> IgnoredAssemblies { get; set; }

        private string ExecuteAndReturnString(DirectoryInfo projectAssemblyDirectory, IEnumerable<DirectoryInfo> referencedAssemblyDirectories) {
            try {
                string tempPath = Path.GetTempPath();
                // The tool's output directory is a new folder under the temp path named with the
                // current UTC tick count; the separate temp file receives the XML that is later
                // transformed.
                var outputDirectory = Directory.CreateDirectory(Path.Combine(tempPath, "XRefOut" + DateTime.Now.ToUniversalTime().Ticks));
                string xRefOutFileName = Path.GetTempFileName();
                // The tool and the reflector are both looked up in an XRef folder under the
                // process's current directory.
                string xRefConsoleExeLocationBase = Path.Combine(Environment.CurrentDirectory, "XRef");
                string appconfigTxt = string.Empty;
                if (AppConfigFileName != null)
                    appconfigTxt = " --app-config-file=" + AppConfigFileName;

                string xRefConsoleExeLocation = Path.Combine(xRefConsoleExeLocationBase, "MixinXRefConsole.exe");
                string xRefParametersString = string.Format(
                    "-s -i=\"{0}\" -o=\"{1}\" -x=\"{2}\" -r=\"{3}\" -w=\"{4}\" -f{5}",
                    EscapeArgument(projectAssemblyDirectory.FullName),
                    EscapeArgument(outputDirectory.FullName),
                    EscapeArgument(xRefOutFileName),
                    EscapeArgument(Path.Combine(xRefConsoleExeLocationBase, Reflector)),
                    EscapeArgument(this.IgnoredAssemblies.SafeAggregate((a, b) => a + ";" + b)),
                    appconfigTxt);

                Out.Info(this, string.Format("Starting cross referencer for directory '{0}'...", projectAssemblyDirectory.FullName));

                // Any exit code other than zero aborts the run before the transformation.
                int xRefProcessReturncode = TalkBackInvoke.Process(xRefConsoleExeLocation, xRefParametersString, OnMessage);

                if (xRefProcessReturncode != 0) {
                    Out.Info(this, "Cross referencer did not finish successfully!");
                    throw new Exception("Cross referencer did not finish successfully!");
                } else {
                    Out.Info(this, "Cross referencer finished successfully!");
                }

                Out.Info(this, "Transforming cross referencer output...");

                string xmlReport = DoXsltTransformation(xRefOutFileName);

                Out.Info(this, "Transform completed successfully!");

                // The temporary output is removed only after the transform has read the XML file.
                File.Delete(xRefOutFileName);
                outputDirectory.Delete(true);

                return xmlReport;
            } catch (Exception ex) {
                // Every failure, including a non-zero exit code, is rewrapped so the message names
                // the directory being processed.
                throw new Exception(string.Format("Error while processing directory '{0}'", projectAssemblyDirectory.FullName), ex);
            }
        }

        private static string EscapeArgument(string value) {
            if (value == null)
                return value;
            // Backslashes in front of a quote are doubled and the quote is escaped, so the quote
            // stays literal instead of ending the quoted argument.
            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            // Trailing backslashes are doubled because a closing quote follows: C:\out\ becomes
            // C:\out\\, which is read back as C:\out\ instead of escaping the quote.
            return Regex.Replace(escaped, @"(\\+)$", "$1$1");
        }

        /// <summary>
        /// Saxon parses the tool's XML, compiles xref2depxml.xslt from the current directory, and
        /// serializes the result into a string.
        /// </summary>
        private static string DoXsltTransformation(string filePath) {
            Processor p = new Processor();
            var parsedFile = p.NewDocumentBuilder().Build(new Uri(filePath));

            XsltTransformer transform;
            using (var stylesheet = File.OpenRead("xref2depxml.xslt"))
                transform = p.NewXsltCompiler()
                    .Compile(stylesheet)
                    .Load();
            transform.InitialContextNode = parsedFile;
            Serializer s = new Serializer();
            StringWriter resultStream = new StringWriter();
            s.SetOutputWriter(resultStream);
            transform.Run(s);
            return resultStream.ToString();
        }

        /// <summary>
        /// Assemblies in the same folder collapse by full path, so the tool runs once per folder;
        /// blank results are dropped, and ToList runs every invocation now instead of on
        /// enumeration.
        /// </summary>
        protected override IEnumerable<string> ExecuteAndReturnStrings(IEnumerable<FileInfo> projectAssemblies, IEnumerable<DirectoryInfo> referencedAssemblyDirectories) {
            return projectAssemblies.Select(a => a.Directory).DistinctBy(d => d.FullName).Select(d => ExecuteAndReturnString(d, referencedAssemblyDirectories)).Where(s => !string.IsNullOrWhiteSpace(s)).ToList();
        }

        protected override void ModifyReport(DependencyReport report, IEnumerable<FileInfo> projectAssemblies, IEnumerable<DirectoryInfo> referencedAssemblyDirectories) {
            // Names come from each file's assembly metadata, not its file name, and must match the
            // report's assembly names exactly.
            var names = new HashSet<string>(projectAssemblies.Select(f => AssemblyName.GetAssemblyName(f.FullName).Name));
            foreach (var assembly in report.Assemblies) {
                assembly.origin = names.Contains(assembly.name) ? Xml.Enums.AssemblyOrigin.OwnProject : Xml.Enums.AssemblyOrigin.OtherProject;
            }

            FilterDependentsInOtherProjects(report, names);
        }

        /// <summary>
        /// With names {App}, a dependency used by App and Lib keeps only App as a dependent, while
        /// one used only by Lib is removed.
        /// </summary>
        protected static void FilterDependentsInOtherProjects(DependencyReport report, IEnumerable<string> projectAssemblies) {
            bool hasDropped = false;
            for (int i = 0; i < report.Dependencies.Length; i++) {
                var dependents = report.Dependencies[i].Dependents;
                var filteredDependents = dependents.Where(d => projectAssemblies.Any(name => name == d.assemblyName)).ToArray();

                if (!filteredDependents.Any()) {
                    // Dropped slots are nulled inside the loop and compacted once afterwards, so
                    // the indexes stay valid while iterating.
                    report.Dependencies[i] = null;
                    hasDropped = true;
                } else if (filteredDependents.Length != report.Dependencies[i].Dependents.Length) {
                    report.Dependencies[i].Dependents = filteredDependents;
                }
            }

            if (hasDropped) {
                report.Dependencies = report.Dependencies.Where(d => d != null).ToArray();
            }
        }
    }
}
