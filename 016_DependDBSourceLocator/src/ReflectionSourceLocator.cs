/*
 * Fills in missing source locations like the CCI locator, but finds method tokens through
 * reflection-only loading. Run groups project assemblies by directory and processes each directory
 * in a fresh AppDomain through AppDomainHelper, passing the package inside an Input. Each call's
 * returned package is stored back into input.Package, so the next directory and the final counts
 * work on the latest result. Inside the sandbox, RunDirectory hooks assembly resolution, matches
 * dependents to assemblies by AssemblyKey and reads locations from the PDB.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using DependDB.Xml.Package;
using Microsoft.Cci;
using DependDB.Xml;
using log4net;
using DependDB.Util;
using Microsoft.Cci.PeReader;
using Assembly = System.Reflection.Assembly;

namespace DependDB.SourceLocator
{
    /// <summary>
    /// Serializable so that this instance, the target of the RunDirectory delegate, can be sent
    /// into the sandbox domain.
    /// </summary>
    [Serializable]
    public class ReflectionSourceLocator : ISourceLocator
    {
        private static readonly ILog s_log = LogManager.GetLogger(typeof(ReflectionSourceLocator));

        /// <summary>
        /// Carries everything RunDirectory needs as one serializable argument.
        /// </summary>
        [Serializable]
        private class Input
        {
            public Input(DependencyPackage package, DirectoryInfo[] referencesDirectories, string projectRoot)
            {
                Package = package;
                ReferencesDirectories = referencesDirectories;
                ProjectRoot = projectRoot;
            }

            public DependencyPackage Package { get; set; }
            /// <summary>
            /// Reassigned for each directory before the sandbox call.
            /// </summary>
            public FileInfo[] ProjectAssemblies { get; set; }
            public DirectoryInfo[] ReferencesDirectories { get; private set; }
            public string ProjectRoot { get; private set; }
        }

        #region ISourceLocator Member

        public DependencyPackage Run(DependencyPackage package,
                                     IEnumerable<FileInfo> projectAssemblyPaths,
                                     IEnumerable<DirectoryInfo> referencesDirectories,
                                     string projectRoot)
        {
            s_log.InfoFormat("Starting source location resolving...");

            var total = package.Dependencies.SelectMany(d => d.Dependents).Count();
            var totalWithoutSourceLocBefore =
                package.Dependencies.SelectMany(d => d.Dependents).Count(d => d.sourceFile == null);

            var input = new Input(package, referencesDirectories.ToArray(), projectRoot);

            var stopwatch = Stopwatch.StartNew();
            // Each directory gets its own domain; three DLLs in one folder and one in another give
            // two sandbox calls.
            foreach (var dir in projectAssemblyPaths.GroupBy(p => p.DirectoryName))
            {
                input.ProjectAssemblies = dir.ToArray();
                input.Package = AppDomainHelper.ExecuteInNewAppDomain(input, RunDirectory);
            }
            stopwatch.Stop();

            // Counted on the package returned by the last call, not on the argument.
            var totalWithoutSourceLocAfter =
                input.Package.Dependencies.SelectMany(d => d.Dependents).Count(d => d.sourceFile == null);
            s_log.InfoFormat("Total dependents: {0}", total);
            // Percentages are guarded against zero dependents and truncated by integer division.
            s_log.InfoFormat("Without source loc before: {0} ({1}%)", totalWithoutSourceLocBefore, total == 0 ? 0 : totalWithoutSourceLocBefore*100/total);
            s_log.InfoFormat("Without source loc after: {0} ({1}%)", totalWithoutSourceLocAfter, total == 0 ? 0 : totalWithoutSourceLocAfter*100/total);
            s_log.InfoFormat("Took {0}", stopwatch.Elapsed);

            return input.Package;
        }

        /// <summary>
        /// Tries the normal reflection-only load by full name. On failure it looks for Name.dll,
        /// then Name.exe, beside the requesting assembly, then in each reference directory in
        /// order, and throws FileNotFoundException if no file exists.
        /// </summary>
        private Assembly ReflectionOnlyAssemblyResolve(IEnumerable<DirectoryInfo> referencesDirectories, ResolveEventArgs args)
        {
            try
            {
                return Assembly.ReflectionOnlyLoad(args.Name);
            } catch (Exception)
            {
                var assemblyName = new AssemblyName(args.Name);
                // Only the simple name is used for the file name; version and culture are ignored
                // when probing.
                var path = Path.Combine(Path.GetDirectoryName(args.RequestingAssembly.Location), assemblyName.Name + ".dll");
                if (!File.Exists(path))
                    path = Path.ChangeExtension(path, "exe");
                if (File.Exists(path))
                {
                    return Assembly.ReflectionOnlyLoadFrom(path);
                }

                foreach (var dir in referencesDirectories)
                {
                    path = Path.Combine(dir.FullName, assemblyName.Name + ".dll");
                    if (!File.Exists(path))
                        path = Path.ChangeExtension(path, "exe");
                    if (File.Exists(path))
                    {
                        return Assembly.ReflectionOnlyLoadFrom(path);
                    }
                }
                throw new FileNotFoundException(string.Format("Could not load the assembly '{0}'!", assemblyName.Name));
            }
        }

        /// <summary>
        /// Runs inside the sandbox domain. The resolve handler is attached to that domain, which is
        /// unloaded after the call.
        /// </summary>
        private DependencyPackage RunDirectory(Input input)
        {
            var package = input.Package;
            var paths = input.ProjectAssemblies;
            string projectRoot = input.ProjectRoot;

            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve +=
               (sender, args) => ReflectionOnlyAssemblyResolve(input.ReferencesDirectories, args);

            var assembliesById = package.Assemblies.ToDictionary(xmlAssembly => xmlAssembly.id,
                                                                 xmlAssembly => new AssemblyKey(xmlAssembly));

            // Loaded reflection-only, so no code from the assemblies runs; two files with the same
            // identity in one directory make ToDictionary throw.
            var assembliesByKey = paths.ToDictionary(a => new AssemblyKey(AssemblyName.GetAssemblyName(a.FullName)),
                                                     a => Assembly.ReflectionOnlyLoadFrom(a.FullName));

            var dependenciesByAssemblyRef = package.Dependencies.SelectMany(d => d.Dependents).GroupBy(d => d.assemblyRef);
            foreach (var group in dependenciesByAssemblyRef)
            {
                var key = assembliesById[group.Key];

                // Groups whose assembly lies in another directory are skipped here and handled on
                // that directory's call.
                if (assembliesByKey.ContainsKey(key))
                {
                    var assembly = assembliesByKey[key];
                    var pdbPath = Path.ChangeExtension(assembly.Location, "pdb");
                    using (var pdbReader = new PdbReader(File.OpenRead(pdbPath), new DefaultHost()))
                    {
                        foreach (var dependent in group)
                        {
                            // Only dependents that lack both a file and a line are resolved.
                            if (!dependent.sourceLineSpecified && dependent.sourceFile == null)
                            {
                                if (dependent.metadataToken == 0x2000004 &&
                                    dependent.assemblyRef == 3 &&
                                    dependent.dependencyType == "Inheritance")
                                {
                                    Console.WriteLine("muh");
                                }
                                var methodTokens = GetMethodTokensForDependent(assembly, dependent).ToArray();
                                if (methodTokens.Any())
                                {
                                    // Tokens are widened to uint for the PDB reader; locations of
                                    // all tokens are flattened in order.
                                    var sourceLocations = methodTokens.SelectMany(t => pdbReader.GetPrimarySourceLocationsForMethodToken((uint)t).Values).ToArray();
                                    if (sourceLocations.Any())
                                    {
                                        // The file comes from the first location's document,
                                        // relative to projectRoot.
                                        dependent.sourceFile = PathUtility.GetRelativeSourceFilePath(projectRoot,
                                                                                                     sourceLocations.Select(l => l.PrimarySourceDocument).First().SourceLocation.SourceDocument.Location);

                                        // 0xfeefee marks hidden sequence points; the first visible
                                        // line is used, and if every line is hidden the line stays
                                        // unspecified.
                                        var location = sourceLocations.FirstOrDefault(l => l.StartLine != 0xfeefee);
                                        if (location != null)
                                        {
                                            dependent.sourceLine = location.StartLine;
                                            dependent.sourceLineSpecified = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
 
            return package;
        }

        private Type GetType(Assembly assembly, TypedDependencyPart dependent)
        {
            // Tries each module in turn and returns the first type that resolves; First throws if
            // none does.
            return assembly.GetModules().Select(module => module.ResolveType(dependent.metadataToken)).First(t => t != null);
        }

        /// <summary>
        /// Enums yield no tokens. Any member kind other than the enum's default returns the
        /// member's own token. A type returns the tokens of its declared methods, static and
        /// instance, public and non-public; constructors are not among them.
        /// </summary>
        private IEnumerable<int> GetMethodTokensForDependent(Assembly assembly, TypedDependencyPart dependent)
        {
            if (dependent.typeType == Xml.Enums.TypeTypeEnum.Enum) // enum members won't have code, but TypeInitializer
            {
                return Enumerable.Empty<int>();
            }


            if (dependent.MemberType != default(MemberTypeEnum)) // not a type, so just return
            {
                return new[] { dependent.Item.metadataToken };
            }

            var type = GetType(assembly, dependent);

            var methods =
                type.GetMethods(BindingFlags.DeclaredOnly // only declared methods
                                | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public |
                                BindingFlags.NonPublic);

            return methods.Select(m => m.MetadataToken);
        }
        #endregion
    }
}
