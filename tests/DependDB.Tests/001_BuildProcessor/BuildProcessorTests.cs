using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using DependDB.BuildProcessor.Analyzer;
using DependDB.BuildProcessor.Base;
using DependDB.BuildProcessor.Base.Converters;
using DependDB.BuildProcessor.Exceptions;
using DependDB.BuildProcessor.Parameterized;
using DependDB.BuildProcessor.Senders;
using DependDB.Tests.Analyzer;
using DependDB.Tests.Receiver;
using DependDB.Xml.Package;
using DependDB.Xml.UniqueSignatureBuilders;
using DependDB.Xml.Util;
using Xunit;

namespace DependDB.Tests.BuildProcessor
{
    /// <summary>
    /// Runs DependDB.BuildProcessor.exe as a user does, on the layout its build writes (config.xml, ReportGenerators/
    /// with the Analyzer plug-in), over the analyzer tests' sample assembly; the parameter rules are checked in process.
    /// </summary>
    public class BuildProcessorTests : IDisposable
    {
        private static readonly string Layout = Path.GetFullPath(Path.Combine(Folder(), "../../../001_DependDBBuildProcessor/bin",
            Path.GetFileName(Path.GetDirectoryName(AnalyzerTests.Bin.TrimEnd('/'))), "net48"));

        private const string Analyzer = "<ReportGenerators><ReportGenerator name='Analyzer'><ComplexParameter name='trackedReferenceFilter'>" +
                                        "<Filter><Include filter='SampleLib' /></Filter></ComplexParameter></ReportGenerator></ReportGenerators>";

        private readonly string _temp = Path.Combine(Path.GetTempPath(), "DependDB.BuildProcessorTests." + Guid.NewGuid());

        public BuildProcessorTests()
        {
            Directory.CreateDirectory(_temp);
        }

        public void Dispose()
        {
            Directory.Delete(_temp, true);
        }

        private static string Folder([CallerFilePath] string path = "")
        {
            return Path.GetDirectoryName(path);
        }

        private static string[] Sample(params string[] settings)
        {
            return new[] { "-a", AnalyzerTests.ProjectAssemblies[0].FullName, "-l", AnalyzerTests.Bin }.Concat(settings).ToArray();
        }

        private static readonly string[] ProjectArguments = Sample("-n", "Sample", "-b", "main", "-v", "1.0.0", "-r", AnalyzerTests.Root, "-s", "https://git.example/{0}");

        private string Config(string settings, string parts)
        {
            string path = Path.Combine(_temp, Guid.NewGuid() + ".xml");
            File.WriteAllText(path, "<BuildProcessorConfiguration xmlns='http://priletor.eu/BuildProcessorConfiguration'><Settings>" + settings +
                "<ProjectAssemblyFiles /><ReferencedAssemblyDirectories /><NotificationAddresses><To>dev@localhost</To></NotificationAddresses>" +
                "</Settings>" + parts + "</BuildProcessorConfiguration>");
            return path;
        }

        private string FileSender()
        {
            return "<Senders><Sender name='FileSender'><StringParameter name='outputPath' value='" + _temp +
                   "' /><BoolParameter name='compress' value='false' /></Sender></Senders>";
        }

        private static Tuple<int, string> Run(string layout, params string[] args)
        {
            return Run(Path.Combine(layout, "DependDB.BuildProcessor.exe"), null, args);
        }

        /// <summary>Runs the exe under mono, with the temp folder, if one is given, as its TMPDIR; returns its exit code and output.</summary>
        internal static Tuple<int, string> Run(string exe, string temp, string[] args)
        {
            var start = new ProcessStartInfo("mono", string.Join(" ", new[] { exe }.Concat(args).Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            if (temp != null)
                start.EnvironmentVariables["TMPDIR"] = temp;
            using (var process = Process.Start(start))
            {
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return Tuple.Create(process.ExitCode, output + error.Result);
            }
        }

        private static DependencyPackage Read(Stream stream)
        {
            using (stream)
                return SerializationHelper.DeserializeWithValidation<DependencyPackage>(stream, SchemaType.Package, e => { throw e.Exception; });
        }

        private DependencyPackage RunToPackage(string config, params string[] args)
        {
            var run = Run(Layout, new[] { config }.Concat(args).ToArray());
            Assert.True(run.Item1 == 0, run.Item2);
            return Read(File.OpenRead(Directory.GetFiles(_temp, "*_*_*_*.xml").Single()));
        }

        private static string Describe(DependDB.Xml.Project p)
        {
            return string.Join(" ", p.name, p.branch, p.version, p.retentionTimeInDays, p.sourceControlUrl);
        }

        [Fact]
        public void AnalysesTheAssembliesAndWritesThePackage()
        {
            DependencyPackage package = RunToPackage(Config("<RetentionTime>30</RetentionTime>", Analyzer + FileSender()), ProjectArguments);

            Assert.Equal("Sample main 1.0.0 30 https://git.example/{0}", Describe(package.Project));
            Assert.Equal("dev@localhost", package.notificationToAddresses);
            Assert.Equal(new[] { "SampleApp OwnProject", "SampleLib OtherProject" }, package.Assemblies.Select(a => a.name + " " + a.origin));

            // One entry per referenced part; every dependent located in the sample's source.
            var referenced = package.Dependencies.Select(d => XmlUniqueSignatureBuilder.GetSignature(d.Referenced)).ToList();
            Assert.Equal(referenced.Distinct().Count(), referenced.Count);
            Assert.All(package.Dependencies.SelectMany(d => d.Dependents), d => Assert.Equal(AnalyzerTests.SampleFile, d.sourceFile));
            int castLine = Array.FindIndex(File.ReadAllLines(Path.Combine(AnalyzerTests.Root, AnalyzerTests.SampleFile)), l => l.Contains("Cast:SampleLib.Widget")) + 1;
            Assert.Contains(package.Dependencies.Where(d => d.Referenced.fullyQualifiedTypeName == "SampleLib.Widget").SelectMany(d => d.Dependents),
                d => d.dependencyType == "Cast" && d.sourceLine == castLine);
        }

        [Fact]
        public void MailsThePackageAndNeedsAConfiguration()
        {
            // A copy of the layout without config.xml, whose App.config points the SmtpSender at the tests' SmtpSink.
            string layout = Path.Combine(_temp, "bin");
            foreach (var file in Directory.GetFiles(Layout, "*", SearchOption.AllDirectories).Where(f => !f.StartsWith(Path.Combine(Layout, "Packages"))))
            {
                string target = Path.Combine(layout, file.Substring(Layout.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            File.Delete(Path.Combine(layout, "config.xml"));
            string appConfig = Path.Combine(layout, "DependDB.BuildProcessor.exe.config");
            var network = XDocument.Load(appConfig).Descendants("network").Single();
            network.SetAttributeValue("host", "127.0.0.1");
            network.SetAttributeValue("port", 2526);
            network.Document.Save(appConfig);

            var missing = Run(layout, new[] { Path.Combine(_temp, "none.xml") }.Concat(ProjectArguments).ToArray());
            Assert.Equal(1, missing.Item1);
            Assert.Contains("No configuration file could be found at '" + Path.Combine(layout, "config.xml") + "'", missing.Item2);

            string config = Config("<RetentionTime>30</RetentionTime>", Analyzer + "<Senders><Sender name='SmtpSender'>" +
                "<StringParameter name='toAddresses' value='dependdb@localhost' /><StringParameter name='ccAddresses' value='builds@localhost' />" +
                "<StringParameter name='attachmentName' value='package.xml.gz' /><StringParameter name='mailSubject' value='DependDB package' />" +
                "<BoolParameter name='compress' value='true' /></Sender></Senders>");
            string mail;
            using (var sink = new SmtpSink())
            {
                var run = Run(layout, new[] { config }.Concat(ProjectArguments).ToArray());
                Assert.True(run.Item1 == 0, run.Item2);
                mail = Assert.Single(sink.Mails);
            }
            Assert.Contains("To: dependdb@localhost", mail);
            Assert.Contains("Cc: builds@localhost", mail);
            Assert.Contains("Subject: DependDB package (", mail);
            string attachment = Regex.Match(mail, @"filename=package\.xml\.gz\r?\n\r?\n([A-Za-z0-9+/=\r\n]+)").Groups[1].Value;
            DependencyPackage package = Read(new MemoryStream(Convert.FromBase64String(attachment)));
            Assert.Equal("Sample main 1.0.0 30 https://git.example/{0}", Describe(package.Project));
            Assert.NotEmpty(package.Dependencies);
        }

        [Fact]
        public void CommandLineWinsOverTheFileAndBlanksCountAsMissing()
        {
            string config = Config("<ProjectName>FromFile</ProjectName><ProjectBranch>release</ProjectBranch><ProjectVersion>2.0</ProjectVersion>" +
                "<RetentionTime>30</RetentionTime><SourceDirectoryRoot>" + AnalyzerTests.Root + "</SourceDirectoryRoot>" +
                "<SourceControlUrlTemplate>file/{0}</SourceControlUrlTemplate>", "<ReportGenerators />" + FileSender());

            // A retention time of zero on the command line is kept and written.
            Assert.Equal("Sample release 2.0 0 file/{0}", Describe(RunToPackage(config, Sample("-n", "Sample", "-b", " ", "-t", "0")).Project));

            var missing = Run(Layout, new[] { Config("<RetentionTime>30</RetentionTime>", FileSender()) }.Concat(ProjectArguments).Concat(new[] { "-v", " " }).ToArray());
            Assert.Equal(1, missing.Item1);
            Assert.Contains("For the property 'ProjectVersion' no value was given", missing.Item2);

            var help = Run(Layout, "-h");
            Assert.Equal(0, help.Item1);
            Assert.Contains("--project-assembly-files=VALUE", help.Item2);
        }

        [Fact]
        public void TakesARelativeConfigurationPathFromTheCallersFolder()
        {
            string config = Config("<RetentionTime>7</RetentionTime>", "<ReportGenerators />" + FileSender());
            string caller = Environment.CurrentDirectory;
            Environment.CurrentDirectory = _temp;
            try
            {
                Assert.Equal("Sample main 1.0.0 7 https://git.example/{0}", Describe(RunToPackage(Path.GetFileName(config), ProjectArguments).Project));
            }
            finally
            {
                Environment.CurrentDirectory = caller;
            }
        }

        [Fact]
        public void LooksUpGeneratorsAndSendersByTheirConfiguredName()
        {
            var generator = Run(Layout, new[] { Config("<RetentionTime>0</RetentionTime>", "<ReportGenerators><ReportGenerator name='analyzer' /></ReportGenerators>") }.Concat(ProjectArguments).ToArray());
            Assert.Equal(1, generator.Item1);
            Assert.Contains("The configured report generator 'analyzer' could not be found", generator.Item2);

            var sender = Run(Layout, new[] { Config("<RetentionTime>0</RetentionTime>", "<ReportGenerators /><Senders><Sender name='Mail' /></Senders>") }.Concat(ProjectArguments).ToArray());
            Assert.Equal(1, sender.Item1);
            Assert.Contains("The configured sender 'Mail' could not be found", sender.Item2);
        }

        private class TwoParametersOfOneName
        {
            [Parameter("path")]
            public string Path { get; set; }

            [Parameter("path")]
            public string OtherPath { get; set; }
        }

        [Fact]
        public void BindsTheParametersOfAPartAndRejectsWhatDoesNotFit()
        {
            var sender = new FileSender();
            ParameterizedAccessorBuilder.ValidateAndBuildAccessor(sender).SetParameters(new Dictionary<string, object> { { "outputPath", "out" }, { "compress", true }, { "unused", 1 } });
            Assert.Equal("out", sender.OutputPath);
            Assert.True(sender.Compress);

            // compress is declared on the sender base without IsOptional, so it is required too.
            var missing = Assert.Throws<ParameterException>(() => ParameterizedAccessorBuilder.ValidateAndBuildAccessor(new FileSender())
                .SetParameters(new Dictionary<string, object> { { "outputPath", "out" } }));
            Assert.Contains("'compress'", missing.Message);
            Assert.Throws<ParameterizedValidationException>(() => ParameterizedAccessorBuilder.ValidateAndBuildAccessor(new TwoParametersOfOneName()));
            // A StringParameter's text is converted for a value type property.
            ParameterizedAccessorBuilder.ValidateAndBuildAccessor(sender).SetParameters(new Dictionary<string, object> { { "outputPath", "out" }, { "compress", "false" } });
            Assert.False(sender.Compress);

            var generator = new AnalyzerReportGenerator();
            SetFilter(generator, "<Filter><Include filter='Sample*' /><Exclude filter='SampleApp' /></Filter>");
            Assert.True(generator.AssemblyNameFilter.IsAllowed("SampleLib"));
            Assert.False(generator.AssemblyNameFilter.IsAllowed("SampleApp"));
            Assert.False(generator.AssemblyNameFilter.IsAllowed("System"));
            Assert.Throws<ConverterException>(() => SetFilter(new AnalyzerReportGenerator(), "<Filter><Include /></Filter>"));
            Assert.Throws<ConverterException>(() => SetFilter(new AnalyzerReportGenerator(), "<Filter><Only filter='SampleLib' /></Filter>"));
        }

        private static void SetFilter(AnalyzerReportGenerator generator, string filter)
        {
            var document = new XmlDocument();
            document.LoadXml(filter);
            ParameterizedAccessorBuilder.ValidateAndBuildAccessor(generator).SetParameters(new Dictionary<string, object> { { "trackedReferenceFilter", document.DocumentElement } });
        }
    }
}
