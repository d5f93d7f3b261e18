using DependDB.Analyzer.Base;
using DependDB.Analyzer.Helpers;
using DependDB.Util;
using Microsoft.Cci;
using System.ComponentModel.Composition;

namespace DependDB.Analyzer.DependencyDetectors
{
    /// <summary>
    /// Only isinst is handled here; castclass does not produce an IsInst dependency in this detector.
    /// </summary>
    [Export(typeof(IDependencyDetector))]
    public class IsInstDetector : DependencyDetector
    {
        public override void Subscribe(IAssemblyAnalyzer analyzer)
        {
            ArgumentUtility.CheckNotNull("analyzer", analyzer);

            analyzer.SubscribeToOperation(o => o.OperationCode == OperationCode.Isinst, analyzer_IsInst);
        }

        void analyzer_IsInst(IOperation metadata, MetadataEventArgs args)
        {
            ArgumentUtility.CheckNotNull("metadata", metadata);
            ArgumentUtility.CheckNotNull("args", args);

            ITypeDefinition resolvedType;
            // The isinst operand is the target type reference; if it does not resolve, no IsInst
            // dependency is raised.
            if (((ITypeReference)metadata.Value).ResolveType(out resolvedType))
            {
                RaiseDependenciesFound(args, DependencyHelpers.Create(DependencyType.IsInst,
                    DependencyPartHelpers.CreateRecursive(args.AssemblyManager, resolvedType),
                    DependencyPartHelpers.Create(args, SourceLocationHelpers.GetSourceLocation(args, metadata))
                    ));
            }
        }
    }
}
