/*
 * Subscribes to MethodDefinition events and maps each parameter of the visited method to its type.
 * For each type that resolves, it raises a MethodParameter dependency with the type as the first
 * part and the method as the second.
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
    /// Reports one MethodParameter dependency per parameter whose type resolves; a method with
    /// no parameters reports nothing.
    /// </summary>
    [Export(typeof(IDependencyDetector))]
    public class MethodParameterDetector : DependencyDetector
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

            // A single location, the method's own, is shared by the dependencies of all its
            // parameters.
            var loc = SourceLocationHelpers.GetSourceLocation(args, metadata);

            ITypeDefinition resolvedType;
            foreach (var paramType in metadata.Parameters.Select(param => param.Type))
            {
                // There is no de-duplication. For parameters (Foo a, Foo b, Bar c) with all types
                // resolving, Foo is raised twice and Bar once; unresolved parameter types are
                // skipped.
                if (paramType.ResolveType(out resolvedType))
                {
                    RaiseDependenciesFound(args, DependencyHelpers.Create(
                        DependencyType.MethodParameter,
                        DependencyPartHelpers.CreateRecursive(args.AssemblyManager, resolvedType),
                        DependencyPartHelpers.Create(args.AssemblyManager, metadata, loc)));
                }
            }
        }
    }
}
