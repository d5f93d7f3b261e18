/*
 * Fills in the missing source file and line of each dependent in a DependencyPackage by reading
 * project assemblies with CCI and the PDB beside each one. AppDomainHelper and RemoteSandbox run a
 * delegate inside a new AppDomain and unload it afterwards. AssemblyKey identifies an assembly by
 * name, culture, version and public key token, so that package entries can be matched to assembly
 * files on disk. CciSourceLocator.Run groups dependents by assembly reference, maps each group to
 * a file through AssemblyKey, turns metadata tokens into method tokens, asks the PDB for their
 * locations, and logs counts taken before and after.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using DependDB.Xml;
using DependDB.Xml.Enums;
using DependDB.Xml.Package;
using DependDB.Util;
using log4net;
using System.Collections;
using Microsoft.Cci;
namespace DependDB.SourceLocator
{
    public static class AppDomainHelper
    {
        /// <summary>
        /// Creates a new <see cref="AppDomain"/> with 
        /// the base directory being the directory of the current running assembly.
        /// </summary>
        public static TOut ExecuteInNewAppDomain<TIn, TOut>(TIn input, Func<TIn, TOut> method)
        {
            // The new domain's base directory is this assembly's folder, so it can load the
            // assembly that defines RemoteSandbox.
            var setup = new AppDomainSetup {
                ApplicationBase = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location)
            };
            var domain = AppDomain.CreateDomain("AppDomainHelper.ExecuteInNewAppDomain", securityInfo: null, info: setup, grantSet: AppDomain.CurrentDomain.PermissionSet, fullTrustAssemblies: null);
            Type type = typeof(RemoteSandbox<TIn, TOut>);
            var assemblyName = type.Assembly.GetName().Name;
            var typeName = type.FullName;
            // RemoteSandbox derives from MarshalByRefObject, so this returns a proxy and Execute
            // runs inside the new domain; input and method must be able to cross the domain
            // boundary.
            var sandbox = (RemoteSandbox<TIn,TOut>)domain.CreateInstanceAndUnwrap(assemblyName, typeName);
            // The domain is unloaded also when Execute throws.
            try
            {
                return sandbox.Execute(input, method);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }

    /// <summary>
    /// Lives in the target domain; Execute invokes the delegate there and the result is marshaled
    /// back to the caller.
    /// </summary>
    public class RemoteSandbox<TIn, TOut> : MarshalByRefObject
    {
        public RemoteSandbox()
        {

        }
        public TOut Execute(TIn input, Func<TIn, TOut> method)
        {
            // you would need to decorate the method with [Serializable] to capture outside closures
            return method.Invoke(input);
        }

        /// <summary>
        /// A null lease means the proxy never expires, so a long-running Execute does not lose its
        /// remote object.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

    }

    /// <summary>
    /// Equals compares all four parts, while GetHashCode uses only Name; equal keys always share a
    /// name, so the two stay consistent, and versions of one name share a bucket that Equals
    /// separates.
    /// </summary>
    internal class AssemblyKey
    {
        public string Name { get; private set; }
        public CultureInfo Culture { get; private set; }
        public Version Version { get; private set; }
        public byte[] PublicKeyToken { get; private set; }

        /// <summary>
        /// Built from the AssemblyName read from an assembly file on disk.
        /// </summary>
        public AssemblyKey(AssemblyName assemblyName)
        {
            Name = assemblyName.Name;
            Culture = assemblyName.CultureInfo;
            Version = assemblyName.Version;
            PublicKeyToken = assemblyName.GetPublicKeyToken();
        }

        /// <summary>
        /// Built from a package entry: the culture is looked up by name, the version is parsed and
        /// the token is Base64-decoded, so malformed values throw here.
        /// </summary>
        public AssemblyKey(DependDB.Xml.Assembly assembly)
        {
            Name = assembly.name;
            Culture = CultureInfo.GetCultureInfo(assembly.culture);
            Version = Version.Parse(assembly.version);
            PublicKeyToken = Convert.FromBase64String(assembly.publicKeyToken);
        }


        public override bool Equals(object obj)
        {
            if (!(obj is AssemblyKey))
                return false;
            var other = (AssemblyKey)obj;
            // The name comparison is ordinal and case-sensitive, and the token is compared byte by
            // byte.
            return Name.Equals(other.Name)
                && Culture.Equals(other.Culture)
                && Version.Equals(other.Version)
                && PublicKeyToken.SequenceEqual(other.PublicKeyToken);
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }
    }


    public class CciSourceLocator : ISourceLocator
    {
        #region Fields (1) 

        private static readonly ILog s_log = LogManager.GetLogger(typeof(ReflectionSourceLocator));

        // line number the compiler uses for hidden sequence points
        private const int HiddenSequencePointLine = 0xFEEFEE;

        #endregion Fields 



        #region Methods (2) 

        // Public Methods (1) 
        public DependencyPackage Run(DependencyPackage package, IEnumerable<FileInfo> projectAssemblyPaths, IEnumerable<DirectoryInfo> referencesDirectories, string projectRoot)
        {
            #region Collect assemblies

            s_log.InfoFormat("Starting source location resolving...");

            // Counts are taken before any dependent is changed, so the summary can report before
            // and after.
            int totalDependentsBefore = package.Dependencies.SelectMany(d => d.Dependents).Count();
            int dependentsWithMissingSourceBefore = package.Dependencies.SelectMany(d => d.Dependents).Count(d => d.sourceFile == null);


            // Maps each package assembly id to its identity; a duplicate id makes ToDictionary
            // throw.
            var xmlAssemblies = package.Assemblies
                               .ToDictionary(xmlAssembly => xmlAssembly.id,
                                             xmlAssembly => new AssemblyKey(xmlAssembly));
            // Reads each file's assembly identity without loading it, and collapses files with the
            // same identity to one entry so that ToDictionary cannot meet a duplicate key.
            var assemblyPaths = projectAssemblyPaths.Select(p => new { Key = new AssemblyKey(AssemblyName.GetAssemblyName(p.FullName)), Path = p.FullName })
                                                    .DistinctBy(x => x.Key)
                                                    .ToDictionary(x => x.Key, x => x.Path);

            // Grouping by assemblyRef opens each assembly and its PDB only once, however many
            // dependents point at it.
            var eligableParts = package.Dependencies.SelectMany(d => d.Dependents).GroupBy(d => d.assemblyRef);

            var sw = Stopwatch.StartNew();
            foreach (var g in eligableParts)
            {
                var assemblyKey = xmlAssemblies[g.Key];
                // Throws KeyNotFoundException when a group's assembly id is not in the package or
                // its identity is not among the project assemblies.
                var assemblyPath = assemblyPaths[assemblyKey];
                var host = new Microsoft.Cci.PeReader.DefaultHost();
                var module = (IModule)host.LoadUnitFrom(assemblyPath);
                // The module's first type is used as the token resolver for the whole module.
                ITokenResolver tokenResolver = (ITokenResolver)module.GetAllTypes().First();
                
                Func<uint, IEnumerable<IPrimarySourceLocation>> findLocations = null;
                // The PDB is found by replacing the assembly's extension with pdb; the reader is
                // disposed when the group ends, so findLocations is only used inside this block.
                using (var pdbReader = new PdbReader(File.OpenRead(Path.ChangeExtension(assemblyPath, "pdb")), new Microsoft.Cci.PeReader.DefaultHost()))
                {
                    foreach(var p in g)
                    {
                        // Dependents that already have a file or a line are left untouched.
                        if (p.sourceLineSpecified || (p.sourceFile != null))
                            continue;

                        var tokens = GetResolvableTokensForDependent(tokenResolver, p).ToArray();

                        if(!tokens.Any())
                            continue;

                        // The delegate is built once per group and captures this group's
                        // pdbReader.
                        if (findLocations == null)
                            findLocations = token => pdbReader.GetPrimarySourceLocationsForMethodToken(token).Values;

                        // Locations of all tokens are flattened; a type with three methods yields
                        // the locations of all three, in token order.
                        var pdbPrimarySourceLocations = tokens.SelectMany(findLocations).ToArray();

                        if (!pdbPrimarySourceLocations.Any())
                            continue;

                        // The file comes from the document of the first location and is made
                        // relative to projectRoot.
                        p.sourceFile = PathUtility.GetRelativeSourceFilePath(projectRoot, pdbPrimarySourceLocations.Select(l => l.PrimarySourceDocument).First().SourceLocation.SourceDocument.Location);
                        var sourceLocation = pdbPrimarySourceLocations.FirstOrDefault(l => l.StartLine != HiddenSequencePointLine);

                        if (sourceLocation != null)
                        {
                            p.sourceLine = sourceLocation.StartLine;
                            p.sourceLineSpecified = true;
                        }
                    }
                }

                

            }
            sw.Stop();
            #endregion
            
            #region Print info

            // Counted on the same, now updated, package.
            int dependentsWithMissingSourceAfter = package.Dependencies.SelectMany(d => d.Dependents).Count(d => d.sourceFile == null);

            // Guards the division; percentages use integer division, so 7 of 30 logs 23%.
            if (totalDependentsBefore != 0)
            {
                s_log.InfoFormat("Total dependents: {0}", totalDependentsBefore);
                s_log.InfoFormat("Without source loc before: {0} ({1}%)", dependentsWithMissingSourceBefore, dependentsWithMissingSourceBefore * 100 / totalDependentsBefore);
                s_log.InfoFormat("Without source loc after: {0} ({1}%)", dependentsWithMissingSourceAfter, dependentsWithMissingSourceAfter * 100 / totalDependentsBefore);
            }
            else
            {
                s_log.Info("No dependents found, therefore no source locations could be resolved!");
            }

            s_log.InfoFormat("Took {0}", sw.Elapsed);

            #endregion

            return package;
        }
        #endregion Methods 

        #region CCI helpers

        /// <summary>
        /// Returns the tokens to look up in the PDB. A member resolves its own token, falling back
        /// to a search of its declaring type's members when the resolver returns null. A type
        /// returns the tokens of all its members. Type specifications and unresolved members yield
        /// nothing.
        /// </summary>
        IEnumerable<uint> GetResolvableTokensForDependent(ITokenResolver tokenResolver, TypedDependencyPart dependent)
        {

            //can't resolve the tokens of these
            if (dependent.typeType == TypeTypeEnum.TypeSpecification)
            {
                return Enumerable.Empty<uint>();
            }

            if (dependent.MemberType != MemberTypeEnum.None)
            {
                var obj = (IMetadataObjectWithToken)tokenResolver.GetObjectForToken((uint)dependent.Item.metadataToken);
                if (obj == null)
                {
                    // Fallback: resolve the declaring type and pick the single member whose token
                    // matches; SingleOrDefault throws if more than one matches.
                    var dependencyType = (ITypeDefinition)tokenResolver.GetObjectForToken((uint)dependent.metadataToken);
                    obj = dependencyType.Members.Cast<IMetadataObjectWithToken>().SingleOrDefault(m => (long)m.TokenValue == dependent.Item.metadataToken);
                }
 
                if (obj != null)
                {
                    return new[] { obj.TokenValue };
                }

            }
            else if (dependent.MemberType == MemberTypeEnum.None)
            {
                var dependencyType = (ITypeDefinition)tokenResolver.GetObjectForToken((uint)dependent.metadataToken);
                // Lazily evaluated; the caller materializes it with ToArray while the module is
                // still loaded.
                return dependencyType.Members.Select(m => ((IMetadataObjectWithToken)m).TokenValue);
            }



            return Enumerable.Empty<uint>();
        }

        #endregion
    }
}
