/*
 * Runs the built DependDB.BuildProcessor.exe as a separate process, with a configuration that
 * enables the XReferencer generator and a FileSender writing uncompressed files to a temp folder.
 * The package it writes is then read and validated against the package schema. The sample
 * assemblies and the executable are located through this file's folder and the build configuration
 * name, so both must be built in the same configuration. Two further tests call code directly: the
 * converter for the ignoredAssemblies parameter, and the filter reached through a nested subclass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml;
using DependDB.BuildProcessor.Base;
using DependDB.BuildProcessor.XReferencer;
using DependDB.Tests.BuildProcessor;
using DependDB.Xml;
using DependDB.Xml.Package;
using DependDB.Xml.Report;
using DependDB.Xml.Util;
using Xunit;

namespace DependDB.Tests.XReferencer
{
    /// <summary>
    /// The XReferencer report generator (017), run by DependDB.BuildProcessor.exe from the layout its build writes (the
    /// plug-in, saxon9api, xref2depxml.xslt and XRef/ in ReportGenerators/) over the sample assemblies in Sample/; its
    /// ignored-assemblies parameter and the filter that keeps a report to the project's dependents.
    /// </summary>
    public class XReferencerTests : IDisposable
    {
        /// <summary>
        /// The name of the base directory's parent: for a base directory ending in
        /// /bin/Debug/net48/ this gives Debug.
        /// </summary>
        private static readonly string Configuration = Path.GetFileName(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/')));
        private static readonly string Root = Path.Combine(Folder(), "Sample", "MixinApp");
        private static readonly string Bin = Path.Combine(Root, "bin", Configuration, "net48");
        /// <summary>
        /// Located relative to this source folder, in the same configuration's output.
        /// </summary>
        private static readonly string Exe = Path.GetFullPath(Path.Combine(Folder(), "../../../001_DependDBBuildProcessor/bin", Configuration, "net48/DependDB.BuildProcessor.exe"));

        /// <summary>
        /// Unique per test instance; holds the config, the written packages and the generator's
        /// temp files until Dispose.
        /// </summary>
        private readonly string _temp = Path.Combine(Path.GetTempPath(), "DependDB.XReferencerTests." + Guid.NewGuid());

        public XReferencerTests()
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

        /// <summary>Runs the build processor with the XReferencer ignoring the given assemblies and the FileSender writing to the temp folder.</summary>
        private Tuple<int, string> Run(string projectAssemblies, params string[] ignored)
        {
            // The config is written anew on each run. Each ignored name becomes one
            // IgnoredAssembly element, so ("log4net") gives a single element and no names give an
            // empty IgnoredAssemblies. ProjectAssemblyFiles stays empty because the project
            // assemblies come through -a as a comma-separated list.
            string config = Path.Combine(_temp, "config.xml");
            File.WriteAllText(config, "<BuildProcessorConfiguration xmlns='http://priletor.eu/BuildProcessorConfiguration'><Settings><RetentionTime>30</RetentionTime>" +
                "<ProjectAssemblyFiles /><ReferencedAssemblyDirectories /><NotificationAddresses><To>dev@localhost</To></NotificationAddresses></Settings>" +
                "<ReportGenerators><ReportGenerator name='XReferencer'><StringParameter name='reflector' value='Reflector.dll' />" +
                "<ComplexParameter name='ignoredAssemblies'><IgnoredAssemblies>" + string.Concat(ignored.Select(i => "<IgnoredAssembly name='" + i + "' />")) +
                "</IgnoredAssemblies></ComplexParameter></ReportGenerator></ReportGenerators><Senders><Sender name='FileSender'>" +
                "<StringParameter name='outputPath' value='" + _temp + "' /><BoolParameter name='compress' value='false' /></Sender></Senders></BuildProcessorConfiguration>");
            // The generator's temp files (kept when the tool fails) go to the test's folder.
            return BuildProcessorTests.Run(Exe, _temp, new[] { config, "-n", "Shop", "-b", "main", "-v", "1.0", "-r", Root, "-s", "https://git.example/{0}", "-a", projectAssemblies });
        }

        /// <summary>
        /// The file name is built from the -n, -b and -v arguments. Single fails when there is no
        /// such file or several, and any schema warning fails the test.
        /// </summary>
        private DependencyPackage Package()
        {
            using (var stream = File.OpenRead(Directory.GetFiles(_temp, "Shop_main_1.0_*.xml").Single()))
                return SerializationHelper.DeserializeWithValidation<DependencyPackage>(stream, SchemaType.Package, e => { throw new Xunit.Sdk.XunitException(e.Message); });
        }

        /// <summary>
        /// One line per dependent, in the form "referenced dependencyType dependent:file line",
        /// sorted so the comparison does not depend on output order.
        /// </summary>
        private static IEnumerable<string> Describe(DependencyPackage package)
        {
            return package.Dependencies.SelectMany(d => d.Dependents.Select(p => string.Format("{0} {1} {2}:{3} {4}", d.Referenced.fullyQualifiedTypeName,
                p.dependencyType, p.fullyQualifiedTypeName, p.sourceFile, p.sourceLine))).OrderBy(x => x);
        }

        [Fact]
        public void BuildProcessorRunsTheToolOncePerFolderAndPackagesTheProjectsMixins()
        {
            var run = Run(Path.Combine(Bin, "MixinApp.dll"), "log4net");
            // The process output serves as the assertion message and is shown on failure.
            Assert.True(run.Item1 == 0, run.Item2);

            DependencyPackage package = Package();
            // With only MixinApp passed, MixinLib counts as another project's assembly.
            Assert.Equal(new[] { "MixinApp OwnProject", "MixinLib OtherProject" }, package.Assemblies.Select(a => a.name + " " + a.origin));
            // MixinLib's own LibraryTarget uses AuditMixin too: a dependent outside the project, dropped.
            Assert.Equal(new[] { "MixinApp.Cart MixinExtension MixinApp.PriceMixin:Cart.cs 18", "MixinLib.AuditMixin MixinUsage MixinApp.Cart:Cart.cs 9" }, Describe(package));
            Assert.All(package.Dependencies.SelectMany(d => d.Dependents), d => Assert.Equal("Mixin", d.dependencyCategory));

            // Both project assemblies lie in one folder: one run of the tool, and LibraryTarget is now the project's.
            File.Delete(Directory.GetFiles(_temp, "Shop_*.xml").Single());
            run = Run(Path.Combine(Bin, "MixinApp.dll") + "," + Path.Combine(Bin, "MixinLib.dll"), "log4net");
            Assert.True(run.Item1 == 0, run.Item2);
            // Both assemblies lie in Bin, so the start message appears once.
            Assert.Single(Regex.Matches(run.Item2, "Starting cross referencer for directory"));
            package = Package();
            Assert.Equal(new[] { "MixinApp OwnProject", "MixinLib OwnProject" }, package.Assemblies.Select(a => a.name + " " + a.origin));
            // After sorting, the third line is LibraryTarget's: both AuditMixin lines follow the
            // PriceMixin line, and MixinApp.Cart sorts before MixinLib.LibraryTarget.
            Assert.Contains("MixinLib.AuditMixin MixinUsage MixinLib.LibraryTarget:", Describe(package).ElementAt(2));
        }

        [Fact]
        public void AFolderTheToolRejectsFailsTheBuildProcessor()
        {
            // Every assembly of the folder ignored: nothing left to cross-reference.
            var run = Run(Path.Combine(Bin, "MixinApp.dll"), "log4net", "MixinApp", "mixinlib");

            // Exit code 1, the output names the rejected folder, and no package is written.
            Assert.Equal(1, run.Item1);
            Assert.Contains("Cross referencer did not finish successfully!", run.Item2);
            Assert.Contains("Error while executing reportGenerator 'XReferencer' ---> System.Exception: Error while processing directory '" + Bin + "'", run.Item2);
            Assert.Empty(Directory.GetFiles(_temp, "Shop_*.xml"));
        }
        /// <summary>
        /// Derives from the generator so that its protected static filter can be called here.
        /// </summary>
        private class Generator : XReferencerReportGenerator
        {
            public static void Filter(DependencyReport report, params string[] projectAssemblies)
            {
                FilterDependentsInOtherProjects(report, projectAssemblies);
            }
        }

        [Fact]
        public void IgnoredAssembliesAreTheNamesOfTheIgnoredAssemblyElements()
        {
            // The converter is the one ParameterHelper chooses for the IgnoredAssemblies property.
            PropertyDescriptor property = TypeDescriptor.GetProperties(typeof(XReferencerReportGenerator))["IgnoredAssemblies"];
            var converter = ParameterHelper.GetConverter(property);
            var document = new XmlDocument();

            document.LoadXml("<IgnoredAssemblies><IgnoredAssembly name='log4net' /><Other name='System' /><IgnoredAssembly />" +
                             "<IgnoredAssembly name='MixinLib' /></IgnoredAssemblies>");
            // Only IgnoredAssembly elements with a name attribute count: the Other element and the
            // nameless one are skipped, and document order is kept.
            Assert.Equal(new[] { "log4net", "MixinLib" }, (IEnumerable<string>)converter.Convert(document.DocumentElement));

            document.LoadXml("<IgnoredAssemblies />");
            // An empty list gives an empty sequence, not null.
            Assert.Empty((IEnumerable<string>)converter.Convert(document.DocumentElement));
        }

        /// <summary>
        /// Only assembly names are set; the parts carry nothing else.
        /// </summary>
        private static Dependency Dependency(string referenced, params string[] dependents)
        {
            return new Dependency
            {
                Referenced = new DependencyPart { assemblyName = referenced },
                Dependents = dependents.Select(d => new TypedDependencyPart { assemblyName = d }).ToArray()
            };
        }

        [Fact]
        public void FilterKeepsTheProjectsDependentsAndDropsDependenciesWithoutAny()
        {
            // Traced with project assemblies App and Tool: the first dependency keeps App and
            // drops Lib, and the second loses its only dependent and disappears. The third keeps
            // both dependents, and the fourth is dropped because "app" does not match "App".
            var report = new DependencyReport
            {
                Dependencies = new[] { Dependency("Lib", "App", "Lib"), Dependency("App", "Lib"), Dependency("Lib", "App", "Tool"), Dependency("App", "app") }
            };

            Generator.Filter(report, "App", "Tool");

            Assert.Equal(new[] { "Lib: App", "Lib: App Tool" },
                         report.Dependencies.Select(d => d.Referenced.assemblyName + ": " + string.Join(" ", d.Dependents.Select(p => p.assemblyName))));
        }
    }
}
