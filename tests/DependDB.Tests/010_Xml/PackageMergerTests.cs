/*
 * Tests package merging at three levels: the merger program started in-process through its
 * assembly's entry point, DependencyPackageMerger.Merge called directly, and
 * DependencyPackageBuilder working on packages read into memory. Input files come from
 * Packages.Xml, often with assembly ids that clash across files so that renumbering becomes
 * visible. Each instance owns a GUID-named temp root. That root holds an "in" folder created on
 * first access and an "out" folder left for the code under test to create. Dispose removes the
 * whole root.
 */
using System;
using System.IO;
using System.Linq;
using DependDB.Xml;
using DependDB.Xml.Builders;
using DependDB.Xml.Enums;
using DependDB.Xml.Merging;
using DependDB.Xml.Package;
using DependDB.Xml.PackageMerger;
using DependDB.Xml.Util;
using Xunit;

namespace DependDB.Tests.Xml
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own root and its own
    /// Dispose.
    /// </summary>
    public class PackageMergerTests : IDisposable
    {
        private readonly DirectoryInfo _root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "merger-" + Guid.NewGuid()));
        /// <summary>
        /// Directory.CreateDirectory returns the existing folder when it is already there, so each
        /// access both creates and fetches "in".
        /// </summary>
        private DirectoryInfo In => Directory.CreateDirectory(Path.Combine(_root.FullName, "in"));
        /// <summary>
        /// Not created here, so a test can check whether the merger created it.
        /// </summary>
        private DirectoryInfo Out => new DirectoryInfo(Path.Combine(_root.FullName, "out"));

        public void Dispose()
        {
            // The delete is recursive, so written packages and both subfolders are removed too.
            _root.Delete(true);
        }

        /// <summary>
        /// Runs the merger's Main with the given arguments and returns its exit code. The cast
        /// requires an entry point that takes string[] and returns int. CommandLineArguments is
        /// reset first because every test runs the entry point again inside the same process.
        /// Exceptions escaping Main arrive wrapped in TargetInvocationException.
        /// </summary>
        private static int RunMerger(params string[] args)
        {
            CommandLineArguments.Reset();
            return (int) typeof(CommandLineArguments).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        [Fact]
        public void MergerProgramMergesThePackagesOfOneProjectIntoOneFile()
        {
            // Here Shop.Core gets id 1 and log4net id 2, while the next file swaps them (Shop.Web
            // 2, log4net 1), so the ids clash across files.
            File.WriteAllText(Path.Combine(In.FullName, "Shop_1.xml"), Packages.Xml("Shop.Core", 1, 2));
            File.WriteAllText(Path.Combine(In.FullName, "Shop_2.xml"), Packages.Xml("Shop.Web", 2, 1, to: "web@shop.example"));

            // Exit code 0 means success; the arguments use the "-i=" and "-o=" forms.
            Assert.Equal(0, RunMerger("-i=" + In.FullName, "-o=" + Out.FullName));

            // Exactly one file is written, named after the last input file as the folder
            // enumerates it, here Shop_2.xml.
            var written = Out.GetFiles().Single();
            Assert.Equal(In.EnumerateFiles("*.xml").Last().Name, written.Name);
            DependencyPackage merged;
            // Any schema warning throws, so the merged file must be fully valid.
            using (var stream = written.OpenRead())
                merged = SerializationHelper.DeserializeWithValidation<DependencyPackage>(stream, SchemaType.Package,
                    w => throw new Exception("schema warning: " + w.Message));

            // Ids are renumbered from 1 in the order the folder lists the files; references follow their assembly.
            var ids = merged.Assemblies.ToDictionary(a => a.name, a => a.id);
            // Three distinct assemblies remain: log4net counts once although both files list it.
            Assert.Equal(new[] { 1, 2, 3 }, ids.Values.OrderBy(i => i));
            // Ordinal ordering puts the upper-case names before "log4net".
            Assert.Equal(new[] { "Shop.Core", "Shop.Web", "log4net" }, ids.Keys.OrderBy(n => n, StringComparer.Ordinal));
            // Both files depend on log4net.ILog from different types, so one dependency holding
            // two dependents is expected.
            var dependency = Assert.Single(merged.Dependencies);
            Assert.Equal(ids["log4net"], dependency.Referenced.assemblyRef);
            Assert.Equal(2, dependency.Dependents.Length);
            // Each dependent's reference must point at the new id of the assembly it names.
            Assert.All(dependency.Dependents, d => Assert.Equal(ids[d.assemblyName], d.assemblyRef));
            // The recipients of both files are joined with commas in no fixed order, hence the
            // sort.
            Assert.Equal(new[] { "dev@shop.example", "web@shop.example" }, merged.notificationToAddresses.Split(',').OrderBy(a => a));
        }

        /// <summary>
        /// Each row removes text by exact match. The publicKeyToken row matches only Shop.Core's
        /// assembly, since log4net carries a different token. The last row inserts a second
        /// dependency by replacing the closing tag.
        /// </summary>
        [Theory]
        [InlineData(" branch=\"main\"", "")]
        [InlineData(" culture=\"neutral\" publicKeyToken=\"null\"", "")]
        [InlineData("</Dependencies>", "<Dependency><Referenced assemblyRef=\"2\" assemblyName=\"log4net\" fullyQualifiedTypeName=\"log4net.LogManager\" typeType=\"Class\" metadataToken=\"3\" /><Dependents /></Dependency></Dependencies>")]
        public void MergerProgramTakesPackagesThatLeaveOutOptionalParts(string part, string replacement)
        {
            // A project without branch, a neutral unsigned assembly, a dependency with no dependents.
            File.WriteAllText(Path.Combine(In.FullName, "Shop_1.xml"), Packages.Xml("Shop.Core", 1, 2).Replace(part, replacement));

            Assert.Equal(0, RunMerger("-i=" + In.FullName, "-o=" + Out.FullName));
            // The single input still yields one merged file.
            Assert.Single(Out.GetFiles());
        }

        /// <summary>
        /// The open handle shares the file with readers only, so the merger succeeds only if it
        /// opens the package for reading and lets other readers share it.
        /// </summary>
        [Fact]
        public void MergerProgramReadsAPackageThatAnotherReaderHoldsOpen()
        {
            var file = Path.Combine(In.FullName, "Shop_1.xml");
            File.WriteAllText(file, Packages.Xml("Shop.Core", 1, 2));

            using (File.Open(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                Assert.Equal(0, RunMerger("-i=" + In.FullName, "-o=" + Out.FullName));
        }

        [Fact]
        public void MergerProgramRefusesAMissingInputFolder()
        {
            // Exit code -1 for an input folder that does not exist.
            Assert.Equal(-1, RunMerger("-i=" + Path.Combine(_root.FullName, "missing"), "-o=" + Out.FullName));
            // The refusal happens before any output folder is created.
            Assert.False(Out.Exists);
        }

        /// <summary>
        /// The two project elements differ only in version ("1.0" against "2.0"), and that alone
        /// makes Merge throw.
        /// </summary>
        [Fact]
        public void MergeRefusesPackagesOfDifferentProjects()
        {
            File.WriteAllText(Path.Combine(In.FullName, "a.xml"), Packages.Xml("Shop.Core", 1, 2));
            File.WriteAllText(Path.Combine(In.FullName, "b.xml"), Packages.Xml("Shop.Web", 1, 2, version: "2.0"));
            // Created up front because Merge is called directly, and GetFiles on a missing folder
            // would throw.
            Directory.CreateDirectory(Out.FullName);

            Assert.Throws<InvalidOperationException>(() => DependencyPackageMerger.Merge(In, Out));
            // A refused merge writes nothing.
            Assert.Empty(Out.GetFiles());
        }

        /// <summary>
        /// Beside its clashing ids 7 and 8, the second package adds an unreferenced foreign
        /// assembly (id 9) and an unreferenced own assembly (id 10).
        /// </summary>
        [Fact]
        public void BuilderRenumbersNewAssembliesKeepsKnownOnesAndDropsUnusedForeignOnes()
        {
            var second = Packages.Read(Packages.Xml("Shop.Core", 7, 8));
            second.Assemblies = second.Assemblies.Concat(new[]
            {
                new Assembly { id = 9, name = "Unused", version = "1", culture = "", publicKeyToken = "", origin = AssemblyOrigin.OtherProject },
                new Assembly { id = 10, name = "Shop.Tools", version = "1", culture = "", publicKeyToken = "", origin = AssemblyOrigin.OwnProject }
            }).ToArray();

            // Packages are added in order, and ids from earlier packages win.
            var package = new DependencyPackageBuilder(second.Project)
                .AddPackage(Packages.Read(Packages.Xml("Shop.Core", 1, 2)))
                .AddPackage(second)
                .ToXml();

            // Shop.Core and log4net keep their first ids; "Unused" used up id 3 but has no dependency.
            Assert.Equal(new[] { "1 Shop.Core", "2 log4net", "4 Shop.Tools" }, package.Assemblies.Select(a => a.id + " " + a.name).OrderBy(s => s));
            // AddPackage rewrites the added package's objects in place: the dependency read from
            // "second" now carries the merged ids, log4net 2 and Shop.Core 1.
            var rewritten = second.Dependencies.Single();
            Assert.Equal(2, rewritten.Referenced.assemblyRef);
            Assert.Equal(1, rewritten.Dependents.Single().assemblyRef);
            // After renumbering the second package's dependency equals the first one's: it is kept once.
            Assert.Single(package.Dependencies);
        }

        /// <summary>
        /// The second package lists Shop.Web twice (ids 5 and 7) and log4net twice (ids 6 and 8),
        /// and its dependency is pointed at the second copies.
        /// </summary>
        [Fact]
        public void BuilderGivesAnAssemblyListedTwiceInOnePackageOneId()
        {
            var second = Packages.Read(Packages.Xml("Shop.Web", 5, 6));
            second.Assemblies = second.Assemblies.Concat(Packages.Read(Packages.Xml("Shop.Web", 7, 8)).Assemblies).ToArray();
            var dependency = second.Dependencies.Single();
            dependency.Referenced.assemblyRef = 8;
            dependency.Dependents[0].assemblyRef = 7;

            var package = new DependencyPackageBuilder(second.Project)
                .AddPackage(Packages.Read(Packages.Xml("Shop.Core", 1, 2)))
                .AddPackage(second)
                .ToXml();

            // log4net was known from the first package, Shop.Web is new: each listed twice keeps one id.
            Assert.Equal(new[] { "1 Shop.Core", "2 log4net", "3 Shop.Web" }, package.Assemblies.Select(a => a.id + " " + a.name).OrderBy(s => s));
            // Id 8 maps to log4net's id 2 from the first package, and id 7 maps to Shop.Web's new
            // id 3.
            Assert.Equal(2, dependency.Referenced.assemblyRef);
            Assert.Equal(3, dependency.Dependents[0].assemblyRef);
        }

        /// <summary>
        /// Both sides share one Referenced instance, so only the Dependents array differs.
        /// </summary>
        [Fact]
        public void DependenciesWithoutDependentsCompareAsUnequalToOthers()
        {
            var read = Packages.Read(Packages.Xml("Shop.Core", 1, 2)).Dependencies[0];
            var bare = new Dependency { Referenced = read.Referenced };

            // Two dependencies whose Dependents are both null are equal.
            Assert.True(bare.Equals(new Dependency { Referenced = read.Referenced }));
            // Checked in both directions, since a null array may sit on either side of the
            // comparison.
            Assert.False(bare.Equals(read));
            Assert.False(read.Equals(bare));
            // A null argument gives false rather than an exception.
            Assert.False(bare.Equals((Dependency) null));
        }

        /// <summary>
        /// The dependency in "wider" gets a second dependent, so it no longer equals the first
        /// package's dependency, and the builder keeps both.
        /// </summary>
        [Fact]
        public void GroupingJoinsDependenciesOnOnePartWithEachDependentOnce()
        {
            var wider = Packages.Read(Packages.Xml("Shop.Core", 1, 2));
            var dependents = wider.Dependencies[0].Dependents;
            // Read again so that "other" is a separate object, and changing its type name leaves
            // the first dependent untouched.
            var other = Packages.Read(Packages.Xml("Shop.Core", 1, 2)).Dependencies[0].Dependents[0];
            other.fullyQualifiedTypeName = "Shop.Core.Other";
            wider.Dependencies[0].Dependents = new[] { dependents[0], other };

            var package = new DependencyPackageBuilder(wider.Project)
                .AddPackage(Packages.Read(Packages.Xml("Shop.Core", 1, 2)))
                .AddPackage(wider)
                .ToXml();
            // Same referenced part but different dependent sets, so there are two dependencies.
            Assert.Equal(2, package.Dependencies.Length);

            package.GroupDependenciesByReferenced();

            // Grouping leaves one dependency per referenced part, holding Main only once although
            // both inputs carried it.
            var dependency = Assert.Single(package.Dependencies);
            Assert.Equal(new[] { "Shop.Core.Main", "Shop.Core.Other" }, dependency.Dependents.Select(d => d.fullyQualifiedTypeName).OrderBy(s => s));
        }
    }
}
