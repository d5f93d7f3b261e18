/*
 * On each MethodDefinition event, resolves the method's return type and raises one
 * MethodReturnType dependency. The resolved type, built recursively, is the first part, and the
 * method at its source location is the second.
 */
using DependDB.Analyzer.Base;
using DependDB.Analyzer.Helpers;
using DependDB.Util;
using Microsoft.Cci;
using System.ComponentModel.Composition;

namespace DependDB.Analyzer.DependencyDetectors
{
    [Export(typeof(IDependencyDetector))]
    public class MethodReturnTypeDetector : DependencyDetector
    {
        public override void Subscribe(IAssemblyAnalyzer analyzer)
        {
            ArgumentUtility.CheckNotNull("analyzer", analyzer);
            analyzer.MethodDefinition += new MetadataEventHandler<IMethodDefinition>(analyzer_MethodDefinition);
        }

        void analyzer_MethodDefinition(IMethodDefinition metadata, MetadataEventArgs args)
        {
            ArgumentUtility.CheckNotNull("metadata", metadata);
            ArgumentUtility.CheckNotNull("args", args);

            // Skip constructors; it returns void
            if (metadata.IsConstructor) return;

            ITypeDefinition returnType;
            // After the constructor check, a return type that fails to resolve produces nothing,
            // and there is no fallback.
            if (metadata.Type.ResolveType(out returnType))
            {
                RaiseDependenciesFound(args, DependencyHelpers.Create(DependencyType.MethodReturnType,
                    DependencyPartHelpers.CreateRecursive(args.AssemblyManager, returnType),
                    DependencyPartHelpers.Create(args.AssemblyManager, metadata, SourceLocationHelpers.GetSourceLocation(args, metadata))));
            }
        }
    }
}
