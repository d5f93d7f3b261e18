/*
 * Hooks the analyzer's NamedTypeDefinition event so that each visited type definition is checked
 * against its Interfaces list. Each entry that resolves yields an Implementation dependency: the
 * interface, built recursively, is the first part, and the visited type at its source location is
 * the second.
 */
using DependDB.Analyzer.Base;
using DependDB.Analyzer.Helpers;
using DependDB.Util;
using Microsoft.Cci;
using System.ComponentModel.Composition;

namespace DependDB.Analyzer.DependencyDetectors
{
    /// <summary>
    /// Reports an Implementation dependency for every interface listed on a type that resolves.
    /// </summary>
    [Export(typeof(IDependencyDetector))]
    public class ImplementationDetector : DependencyDetector
    {
        public override void Subscribe(IAssemblyAnalyzer analyzer)
        {
            ArgumentUtility.CheckNotNull("analyzer", analyzer);
            analyzer.NamedTypeDefinition += new MetadataEventHandler<INamedTypeDefinition>(analyzer_NamedTypeDefinition);
        }

        void analyzer_NamedTypeDefinition(INamedTypeDefinition metadata, MetadataEventArgs args)
        {
            ArgumentUtility.CheckNotNull("metadata", metadata);
            ArgumentUtility.CheckNotNull("args", args);

            // The type's location is looked up once and shared by every dependency raised in the
            // loop below.
            var location = SourceLocationHelpers.GetSourceLocation(args, metadata);

            ITypeDefinition interfaceType;
            foreach (var inter in metadata.Interfaces)
            {
                // Unresolved interfaces are dropped silently. For example, a type listing three
                // interfaces, one of which fails to resolve, raises two dependencies.
                if (inter.ResolveType(out interfaceType))
                {
                    RaiseDependenciesFound(args, DependencyHelpers.Create(DependencyType.Implementation,
                            DependencyPartHelpers.CreateRecursive(args.AssemblyManager, interfaceType),
                            DependencyPartHelpers.Create(args.AssemblyManager, metadata, location)
                            ));
                }
            }
        }
    }
}
