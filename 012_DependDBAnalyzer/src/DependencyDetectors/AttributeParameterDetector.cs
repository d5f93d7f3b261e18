/*
 * Turns `typeof` operands found in metadata expressions into AttributeParameter dependencies.
 * Subscribe wires the handler to the analyzer's MetadataTypeOf event, and the handler resolves the
 * referenced type and raises a dependency for it.
 */
using DependDB.Analyzer.Base;
using DependDB.Analyzer.Helpers;
using DependDB.Util;
using Microsoft.Cci;
using System.ComponentModel.Composition;

namespace DependDB.Analyzer.DependencyDetectors
{
    [Export(typeof(IDependencyDetector))]
    public class AttributeParameterDetector : DependencyDetector
    {
        public override void Subscribe(IAssemblyAnalyzer analyzer)
        {
            ArgumentUtility.CheckNotNull("analyzer", analyzer);
            analyzer.MetadataTypeOf += new MetadataEventHandler<IMetadataTypeOf>(analyzer_MetadataTypeOf);
        }

        void analyzer_MetadataTypeOf(IMetadataTypeOf metadata, MetadataEventArgs args)
        {
            ArgumentUtility.CheckNotNull("metadata", metadata);
            ArgumentUtility.CheckNotNull("args", args);

            ITypeDefinition resolvedType;
            // A type that fails to resolve is skipped without any error. Otherwise the resolved
            // type becomes the first part, and a part built from the event args and this
            // metadata's source location becomes the second.
            if (metadata.TypeToGet.ResolveType(out resolvedType))
            {
                RaiseDependenciesFound(args, DependencyHelpers.Create(DependencyType.AttributeParameter,
                    DependencyPartHelpers.CreateRecursive(args.AssemblyManager, resolvedType),
                    DependencyPartHelpers.Create(args, SourceLocationHelpers.GetSourceLocation(args, metadata))
                    ));
            }
        }
    }
}
