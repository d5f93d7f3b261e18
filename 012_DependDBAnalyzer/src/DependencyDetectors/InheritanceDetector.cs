/*
 * Listens for NamedTypeDefinition events and walks each visited type's BaseClasses, raising an
 * Inheritance dependency for every base that resolves. The resolved base, built with
 * CreateRecursive, is the first part, and the visited type at its source location is the second.
 */
using DependDB.Analyzer.Base;
using DependDB.Analyzer.Helpers;
using DependDB.Util;
using Microsoft.Cci;
using System.ComponentModel.Composition;

namespace DependDB.Analyzer.DependencyDetectors
{
    /// <summary>
    /// Exported through MEF as an IDependencyDetector, so it is picked up by composition without
    /// being referenced directly; reports one Inheritance dependency per base class that resolves.
    /// </summary>
    [Export(typeof(IDependencyDetector))]
    public class InheritanceDetector : DependencyDetector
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

            // Computed once before the loop so that all base-class dependencies of one type share
            // the same location.
            var loc = SourceLocationHelpers.GetSourceLocation(args, metadata);

            ITypeDefinition baseType;
            foreach (var baseClass in metadata.BaseClasses)
            {
                // Entries that fail to resolve are skipped: nothing is raised for them, and the
                // loop moves on to the next one.
                if (baseClass.ResolveType(out baseType))
                {
                    RaiseDependenciesFound(args, DependencyHelpers.Create(DependencyType.Inheritance,
                        DependencyPartHelpers.CreateRecursive(args.AssemblyManager, baseType),
                        DependencyPartHelpers.Create(args.AssemblyManager, metadata, loc)));
                }
            }
        }
    }
}
