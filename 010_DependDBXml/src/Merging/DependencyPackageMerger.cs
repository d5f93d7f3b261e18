/*
 * Reads every *.xml file in a source folder as a DependencyPackage, requires them all to come from
 * one project, combines them with DependencyPackageBuilder, groups the dependencies by referenced
 * element and writes the result, indented, to the destination folder. The output takes the name of
 * the last file enumerated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DependDB.Xml.Builders;
using DependDB.Xml.Package;
using DependDB.Xml.Util;

namespace DependDB.Xml.Merging
{
    public static class DependencyPackageMerger
    {
        public static void Merge(DirectoryInfo sourceDirectory, DirectoryInfo destinationDirectory)
        {
            //Collect all files to merge
            FileInfo[] filesToMerge = sourceDirectory.EnumerateFiles("*.xml").ToArray();
            //We need a file to store the result; an empty folder is rejected by the check below
            var outputFile = Path.Combine(destinationDirectory.FullName, filesToMerge.Select(f => f.Name).LastOrDefault() ?? "");

            #region Collect All Packages
            List<DependencyPackage> packagesToMerge = new List<DependencyPackage>();
            foreach (var packageFile in filesToMerge)
            {
                try
                {
                    packagesToMerge.Add(packageFile.FullName.DeserializeFrom<DependencyPackage>());
                }
                catch (System.Runtime.Serialization.SerializationException ex)
                {
                    throw new InvalidOperationException(string.Format("Error while deserializing '{0}': Most likely the schema version used by the PackageMerger doesn't comply with the schema version of the given file. Further details:", packageFile.Name), ex);
                }
            }
            #endregion

            // Project equality compares only name, branch and version, so packages that differ
            // just in retention time or source control URL still count as one project.
            if (packagesToMerge.Select(p => p.Project).Distinct().Count() != 1)
                throw new InvalidOperationException("The packages found in the source folder originated from different projects. Only packages from one project can be merged!");

            // The builder's project, including its retention and URL fields, is taken from the
            // first package read.
            DependencyPackage builtPackage = new DependencyPackageBuilder(packagesToMerge.First().Project)
                                                .AddPackages(packagesToMerge)
                                                .ToXml();

            builtPackage.GroupDependenciesByReferenced();

            // FileMode.Create overwrites a file of that name, so merging into the source folder
            // replaces the last input.
            using (var stream = File.Open(outputFile, FileMode.Create))
                builtPackage.SerializeToStream(stream, new SerializationOptions { Indent = true });
        }
    }
}
