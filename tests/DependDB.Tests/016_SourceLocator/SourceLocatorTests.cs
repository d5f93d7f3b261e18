/*
 * Checks that source locations missing from a package are filled from the sample's pdb, once
 * through the static Locate and once through ReflectionSourceLocator, with the same assertions for
 * both. The package comes from analyzing the sample with an empty project root and then grouping
 * by referenced part.
 */
using System.IO;
using System.Linq;
using DependDB.SourceLocator;
using DependDB.Tests.Analyzer;
using DependDB.Xml;
using DependDB.Xml.Builders;
using DependDB.Xml.Package;
using Xunit;

namespace DependDB.Tests.SourceLocator
{
    /// <summary>
    /// Fills the source locations of a package analyzed without a project root, as the build processor does
    /// before sending it: a method takes its first line, a type the first line of its members' code, a field none.
    /// </summary>
    public class SourceLocatorTests
    {
        /// <summary>
        /// An empty project root leaves every dependent without a source file. Asserting that first
        /// shows that any location seen later was filled by the locator.
        /// </summary>
        private static DependencyPackage UnlocatedPackage()
        {
            var builder = new DependencyPackageBuilder(new Project());
            builder.AddReport(AnalyzerTests.Analyze("", "SampleLib"));
            var package = builder.ToXml();
            package.GroupDependenciesByReferenced();
            Assert.All(package.Dependencies.SelectMany(d => d.Dependents), d => Assert.Null(d.sourceFile));
            return package;
        }

        /// <summary>
        /// FindIndex counts from 0 and source lines from 1, hence the expected index plus one.
        /// </summary>
        private static void AssertLocated(DependencyPackage package)
        {
            var lines = File.ReadAllLines(Path.Combine(AnalyzerTests.Root, AnalyzerTests.SampleFile)).ToList();
            var dependents = package.Dependencies.SelectMany(d => d.Dependents).ToList();

            var make = dependents.First(d => d.dependencyType == "MethodParameter" && d.Item.name == "Make");
            Assert.Equal(AnalyzerTests.SampleFile, make.sourceFile);
            Assert.Equal(lines.FindIndex(l => l.Contains("Widget Make(")) + 1, make.sourceLine);
            var type = dependents.First(d => d.dependencyType == "Inheritance");
            Assert.Equal(AnalyzerTests.SampleFile, type.sourceFile);
            // The type-level Inheritance dependent is expected on Position's line, not on the
            // class declaration.
            Assert.Equal(lines.FindIndex(l => l.Contains("Point Position")) + 1, type.sourceLine);
            var field = dependents.First(d => d.dependencyType == "FieldDefinition" && d.Item.name == "Field");
            // Fields receive no location.
            Assert.Null(field.sourceFile);
        }

        [Fact]
        public void LocateFillsMissingLocationsFromThePdb()
        {
            AssertLocated(DependDB.SourceLocator.SourceLocator.Locate(UnlocatedPackage(), AnalyzerTests.ProjectAssemblies,
                AnalyzerTests.ReferencedDirectories, AnalyzerTests.Root));
        }

        [Fact]
        public void ReflectionSourceLocatorFillsThemInItsOwnAppDomain()
        {
            AssertLocated(new ReflectionSourceLocator().Run(UnlocatedPackage(), AnalyzerTests.ProjectAssemblies,
                AnalyzerTests.ReferencedDirectories, AnalyzerTests.Root));
        }
    }
}
