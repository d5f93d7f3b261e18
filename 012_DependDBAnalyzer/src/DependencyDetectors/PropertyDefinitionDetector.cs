/*
 * Listens for PropertyDefinition events and raises type dependencies for a property: first its
 * declared type, then the type of each parameter it declares. The property at its source location
 * is the second part of each dependency.
 */
using DependDB.Analyzer.Base;
using DependDB.Analyzer.Helpers;
using DependDB.Util;
using Microsoft.Cci;
using System.ComponentModel.Composition;
using System.Linq;

namespace DependDB.Analyzer.DependencyDetectors
{
    /// <summary>
    /// Reports the property's own type as PropertyDefinition, then each indexer parameter type as
    /// PropertyParameterDefinition.
    /// </summary>
    [Export(typeof(IDependencyDetector))]
    public class PropertyDefinitionDetector : DependencyDetector
    {
        public override void Subscribe(IAssemblyAnalyzer analyzer)
        {
            ArgumentUtility.CheckNotNull("analyzer", analyzer);
            analyzer.PropertyDefinition += new MetadataEventHandler<IPropertyDefinition>(analyzer_PropertyDefinition);
        }

        void analyzer_PropertyDefinition(IPropertyDefinition metadata, MetadataEventArgs args)
        {
            ArgumentUtility.CheckNotNull("metadata", metadata);
            ArgumentUtility.CheckNotNull("args", args);

            ITypeDefinition resolvedType;
            // The two steps are independent: if the property's type fails to resolve, its
            // parameter types are still checked.
            if (metadata.Type.ResolveType(out resolvedType))
            {
                RaiseDependenciesFound(args,
                    DependencyHelpers.Create(DependencyType.PropertyDefinition,
                    DependencyPartHelpers.CreateRecursive(args.AssemblyManager, resolvedType),
                    DependencyPartHelpers.Create(args.AssemblyManager, metadata, SourceLocationHelpers.GetSourceLocation(args, metadata))
                    )
                    );
            }

            ITypeDefinition parameterType;
            // A property without parameters makes this loop raise nothing. An indexer Foo this[Bar
            // b, Bar c] with all types resolving raises one PropertyDefinition for Foo and two
            // PropertyParameterDefinition dependencies for Bar.
            foreach (var type in metadata.Parameters.Select(p => p.Type))
            {
                if (type.ResolveType(out parameterType))
                {
                    RaiseDependenciesFound(args,
                        DependencyHelpers.Create(DependencyType.PropertyParameterDefinition,
                        DependencyPartHelpers.CreateRecursive(args.AssemblyManager, parameterType),
                        DependencyPartHelpers.Create(args.AssemblyManager, metadata, SourceLocationHelpers.GetSourceLocation(args, metadata))
                        )
                        );
                }
            }
        }
    }
}
