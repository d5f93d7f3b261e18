using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using DependDB.BuildProcessor.Base;
using DependDB.BuildProcessor.XReferencer;
using DependDB.Xml;
using DependDB.Xml.Report;
using Xunit;

namespace DependDB.Tests.XReferencer
{
    /// <summary>
    /// The XReferencer report generator (017): its ignored-assemblies parameter and the filter that keeps a report to the
    /// project's dependents.
    /// </summary>
    public class XReferencerTests
    {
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
            PropertyDescriptor property = TypeDescriptor.GetProperties(typeof(XReferencerReportGenerator))["IgnoredAssemblies"];
            var converter = ParameterHelper.GetConverter(property);
            var document = new XmlDocument();

            document.LoadXml("<IgnoredAssemblies><IgnoredAssembly name='log4net' /><Other name='System' /><IgnoredAssembly />" +
                             "<IgnoredAssembly name='MixinLib' /></IgnoredAssemblies>");
            Assert.Equal(new[] { "log4net", "MixinLib" }, (IEnumerable<string>)converter.Convert(document.DocumentElement));

            document.LoadXml("<IgnoredAssemblies />");
            Assert.Empty((IEnumerable<string>)converter.Convert(document.DocumentElement));
        }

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
