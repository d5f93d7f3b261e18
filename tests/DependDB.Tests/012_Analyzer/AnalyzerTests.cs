/*
 * Runs the analyzer over the built SampleApp.dll with only SampleLib tracked, and checks the
 * report against expectations read from the sample's own comments. Tests that only read the report
 * share one analysis through a Lazy field. Others analyze again with more tracked assemblies, with
 * a reused analyzer, or with a copy of the assembly whose library is absent. Sample paths come
 * from this file's location at build time, so the source tree must be present when the tests run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using DependDB.Util;
using DependDB.Util.MethodSignatures;
using DependDB.Xml;
using DependDB.Xml.Report;
using DependDB.Xml.UniqueSignatureBuilders;
using TalkBack;
using TalkBack.Brokers.Delegate;
using Xunit;

namespace DependDB.Tests.Analyzer
{
    /// <summary>
    /// Analyzes the sample application (Sample/SampleApp, built with its .pdb beside the tests) as the build
    /// processor's analyzer plug-in does. The sample's comments name the dependencies expected on their line
    /// (type:referenced type); those without a known line are on line 1.
    /// </summary>
    public class AnalyzerTests
    {
        /// <summary>
        /// Relative to Root, in exactly the form expected as sourceFile in the report.
        /// </summary>
        public const string SampleFile = "Sample/SampleApp/Consumer.cs";

        /// <summary>
        /// The folder holding this source file, as CallerFilePath recorded it at compile time.
        /// </summary>
        public static readonly string Root = Folder();
        public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        public static readonly FileInfo[] ProjectAssemblies = { new FileInfo(Path.Combine(Bin, "SampleApp.dll")) };
        public static readonly DirectoryInfo[] ReferencedDirectories = { new DirectoryInfo(Bin) };

        /// <summary>
        /// The factory runs only once, even when several tests read the report concurrently for the
        /// first time.
        /// </summary>
        private static readonly Lazy<DependencyReport> s_report = new Lazy<DependencyReport>(() => Analyze(Root, "SampleLib"));

        private static string Folder([CallerFilePath] string path = "")
        {
            return Path.GetDirectoryName(path);
        }

        /// <summary>
        /// The second list of the filter is empty in every call here.
        /// </summary>
        public static DependencyReport Analyze(string projectRoot, params string[] trackedAssemblies)
        {
            var filter = new AssemblyNameFilter(trackedAssemblies, new string[0]);
            return new DependDB.Analyzer.Analyzer(filter).Analyze(ProjectAssemblies, ReferencedDirectories, projectRoot);
        }

        /// <summary>
        /// Scans each sample line from its first "//" for word:SampleLib.name pairs; when there is
        /// no "//", Math.Max turns -1 into 0 and the whole line is scanned. Lines are numbered from
        /// 1. The line "public void Work() { } // MemberImplementation:SampleLib.IWorker" yields
        /// (MemberImplementation, SampleLib.IWorker, that line's number).
        /// </summary>
        private static IEnumerable<Tuple<string, string, int>> Expected()
        {
            return File.ReadAllLines(Path.Combine(Root, SampleFile)).SelectMany((text, index) =>
                Regex.Matches(text.Substring(Math.Max(0, text.IndexOf("//"))), @"(\w+):(SampleLib\.\S+)").Cast<Match>()
                    .Select(m => Tuple.Create(m.Groups[1].Value, m.Groups[2].Value, index + 1)));
        }

        [Theory]
        [InlineData("Inheritance Implementation MemberOverride MemberImplementation")]
        [InlineData("Instantiation Cast IsInst TypeOf MethodCall StaticMethodCall FieldAccess StaticFieldAccess CatchException")]
        [InlineData("FieldDefinition PropertyDefinition PropertyParameterDefinition EventDefinition MethodParameter MethodReturnType LocalVariableDefinition GenericParameterConstraint UsesIndirect")]
        [InlineData("AttributeUsage AttributeParameter")]
        public void ReportsEachExpectedDependencyWithItsSourceLine(string detectorGroup)
        {
            // Every type in the row must occur in the sample's comments, so a misspelt type fails
            // instead of passing with nothing to check.
            var types = detectorGroup.Split(' ');
            var expected = Expected().Where(e => types.Contains(e.Item1)).ToList();
            Assert.Equal(types.OrderBy(t => t), expected.Select(e => e.Item1).Distinct().OrderBy(t => t));

            // Only the first dependent of each dependency is compared.
            var found = s_report.Value.Dependencies.Select(d => Tuple.Create(d.Dependents[0].dependencyType,
                d.Referenced.fullyQualifiedTypeName, d.Dependents[0].sourceFile, d.Dependents[0].sourceLine)).ToList();
            // Each expectation must be found; additional findings are allowed.
            foreach (var e in expected)
                Assert.Contains(Tuple.Create(e.Item1, e.Item2, SampleFile, e.Item3), found);
        }

        [Fact]
        public void KeepsOnlyTrackedAssembliesAndWithinTheProjectOnlyInheritance()
        {
            // Dependencies are filtered to tracked assemblies, while the assembly list still holds
            // untracked ones such as mscorlib.
            Assert.All(s_report.Value.Dependencies, d => Assert.Equal("SampleLib", d.Referenced.assemblyName));
            Assert.Contains(s_report.Value.Assemblies, a => a.name == "mscorlib");

            // Special : Consumer also calls Consumer's constructor; only the inheritance passes.
            var withinProject = Analyze(Root, "SampleLib", "SampleApp").Dependencies.Where(d => d.Referenced.assemblyName == "SampleApp").ToList();
            // Exactly one dependency inside SampleApp is expected: Special inheriting from
            // Consumer.
            Assert.Equal("Inheritance SampleApp.Consumer SampleApp.Special", string.Join(" ", withinProject.Select(d =>
                d.Dependents[0].dependencyType + " " + d.Referenced.fullyQualifiedTypeName + " " + d.Dependents[0].fullyQualifiedTypeName)));
        }

        [Fact]
        public void ASecondAnalyzeOnTheSameAnalyzerReportsEachDependencyOnce()
        {
            // One analyzer is used twice, and the second result must count the same as a fresh
            // analysis, so nothing from the first run may accumulate.
            var analyzer = new DependDB.Analyzer.Analyzer(new AssemblyNameFilter(new[] { "SampleLib" }, new string[0]));
            analyzer.Analyze(ProjectAssemblies, ReferencedDirectories, Root);

            Assert.Equal(s_report.Value.Dependencies.Length, analyzer.Analyze(ProjectAssemblies, ReferencedDirectories, Root).Dependencies.Length);
        }

        [Fact]
        public void WarnsThroughTheSenderAboutTypesItCannotResolveAndSkipsThem()
        {
            // SampleApp.dll is copied alone to a folder without SampleLib.dll, which is also the
            // only referenced directory, so no SampleLib type resolves. Overwriting lets reruns
            // reuse the fixed folder.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "DependDB.AnalyzerTests"));
            var assembly = new FileInfo(Path.Combine(folder.FullName, "SampleApp.dll"));
            File.Copy(ProjectAssemblies[0].FullName, assembly.FullName, true);
            var warnings = new List<string>();
            var sender = new DelegateMessageBroker(m => { if (m.Severity == MessageSeverity.Warning) warnings.Add(m.Text); });

            var report = new DependDB.Analyzer.Analyzer(new AssemblyNameFilter(new[] { "SampleLib" }, new string[0]), sender)
                .Analyze(new[] { assembly }, new[] { folder }, Root);

            Assert.Empty(report.Dependencies);
            // Widget is used in many places but must yield exactly one warning.
            Assert.Equal(1, warnings.Count(w => w == "Could not resolve type 'SampleLib.Widget'!"));
        }

        [Fact]
        public void NamesReadBackAsSignatures()
        {
            // Types and methods; the member signature parsers take field, property and event signatures in another form.
            var parts = s_report.Value.Dependencies.SelectMany(d => d.Dependents.Concat(new[] { d.Referenced }))
                .Where(p => p.MemberType == MemberTypeEnum.None || p.MemberType == MemberTypeEnum.Method).ToList();
            // Every signature built from a type or method part must parse back with a member type.
            Assert.All(parts, p => Assert.NotNull(MethodSignatureHelpers.GetSignatureTypeFromSignature(XmlUniqueSignatureBuilder.GetSignature(p)).MemberType));

            var lookup = parts.First(p => p.Item != null && p.Item.name == "Lookup");
            Assert.Equal("SampleLib.Widget Lookup(SampleLib.Repository<SampleLib.Widget>)", XmlUniqueSignatureBuilder.GetSignature(lookup));
        }
    }
}
