/*
 * Merges DependencyPackage instances into one package for a single Project. AddPackage splits each
 * package's comma-separated To and Cc strings into entries and passes its assemblies and
 * dependencies to a DependencyReportBuilder. ToXml removes duplicate addresses, joins them again
 * with commas, and copies the report builder's assemblies and dependencies into arrays. Each Add
 * method returns this so that calls can chain.
 */
namespace DependDB.Xml.Builders
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DependDB.Util;
    using Package;
    using Report;

    public class DependencyPackageBuilder : IXmlBuilder<DependencyPackage>
    {
        /// <summary>
        /// Set only by the constructor, so the merged packages' own Project values are never read
        /// into the result.
        /// </summary>
        public Project Project { get; private set; }

        /// <summary>
        /// Duplicates are allowed here and are removed only when ToXml runs.
        /// </summary>
        private readonly List<string> _ccAddresses = new List<string>();
        private readonly List<string> _toAddresses = new List<string>();
        /// <summary>
        /// Owns all assembly and dependency merging; this class keeps no copy of that data itself.
        /// </summary>
        private readonly DependencyReportBuilder _reportBuilder = new DependencyReportBuilder();

        public DependencyPackageBuilder(Project project)
        {
            Project = project;
        }

        public DependencyPackage ToXml()
        {
            return new DependencyPackage
                       {
                           Assemblies = _reportBuilder.Assemblies.ToArray(),
                           Dependencies = _reportBuilder.Dependencies.ToArray(),
                           Project = Project,
                           notificationToAddresses =
                               _toAddresses.Distinct().SafeAggregate((a, b) => a + "," + b, ""),
                           notificationCcAddresses =
                               _ccAddresses.Distinct().SafeAggregate((a, b) => a + "," + b, "")
                       };
        }

        /// <summary>
        /// Forwards to the report builder and leaves the address lists untouched.
        /// </summary>
        public DependencyPackageBuilder AddReports(IEnumerable<DependencyReport> reports)
        {
            _reportBuilder.AddReports(reports);
            return this;
        }

        public DependencyPackageBuilder AddReport(DependencyReport report)
        {
            _reportBuilder.AddReport(report);
            return this;
        }

        public DependencyPackageBuilder AddToAddresses(IEnumerable<string> toAddresses)
        {
            _toAddresses.AddRange(toAddresses);
            return this;
        }

        public DependencyPackageBuilder AddCcAddresses(IEnumerable<string> ccAddresses)
        {
            _ccAddresses.AddRange(ccAddresses);
            return this;
        }

        public DependencyPackageBuilder AddPackages(IEnumerable<DependencyPackage> packages)
        {
            foreach (DependencyPackage package in packages)
                AddPackage(package);

            return this;
        }

        public DependencyPackageBuilder AddPackage(DependencyPackage package)
        {
            // Address lists are comma-separated strings; empty entries are dropped.
            AddToAddresses(package.notificationToAddresses.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            // The Cc string is handled the same way as the To string.
            AddCcAddresses(package.notificationCcAddresses.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            // Assemblies and dependencies go to the report builder together as one call.
            _reportBuilder.AddDependencyInfo(package.Assemblies, package.Dependencies);

            return this;
        }
    }
}
