/*
 * Records which types code creates by subscribing three handlers, one each for newobj, newarr and
 * initobj, through SubscribeToOperation predicates on OperationCode. Each handler takes a
 * reference out of the operation's Value, resolves the created type, and passes it to the shared
 * Instantiation helper. That helper builds the dependency with the resolved type as the first part
 * and the operation's location as the second.
 */
using DependDB.Analyzer.Base;
using DependDB.Analyzer.Helpers;
using DependDB.Util;
using Microsoft.Cci;
using System.ComponentModel.Composition;

namespace DependDB.Analyzer.DependencyDetectors
{
    /// <summary>
    /// Reports Instantiation for newobj, newarr and initobj; all three route through
    /// Instantiation so they share the same dependency shape.
    /// </summary>
    [Export(typeof(IDependencyDetector))]
    public class InstantiationDetector : DependencyDetector
    {
        public override void Subscribe(IAssemblyAnalyzer analyzer)
        {
            ArgumentUtility.CheckNotNull("analyzer", analyzer);
            analyzer.SubscribeToOperation(o => o.OperationCode == OperationCode.Newobj, analyzer_NewObjectOperation);
            analyzer.SubscribeToOperation(o => o.OperationCode == OperationCode.Newarr, analyzer_NewArrayOperation);
            analyzer.SubscribeToOperation(o => o.OperationCode == OperationCode.Initobj, analyzer_InitobjOperation);
        }

        /// <summary>
        /// Callers pass an already resolved type. The second part is built from the event args and
        /// the operation's location, not from a definition.
        /// </summary>
        private void Instantiation(ITypeDefinition instantiatedType, IOperation metadata, MetadataEventArgs args)
        {
            RaiseDependenciesFound(args, DependencyHelpers.Create(DependencyType.Instantiation,
                        DependencyPartHelpers.CreateRecursive(args.AssemblyManager, instantiatedType),
                        DependencyPartHelpers.Create(args, SourceLocationHelpers.GetSourceLocation(args, metadata))));
        }

        void analyzer_InitobjOperation(IOperation metadata, MetadataEventArgs args)
        {
            ArgumentUtility.CheckNotNull("metadata", metadata);
            ArgumentUtility.CheckNotNull("args", args);

            ITypeDefinition instantiatedType;
            // For initobj the operand is the type reference itself; the cast throws if Value is
            // not an ITypeReference.
            if (((ITypeReference)metadata.Value).ResolveType(out instantiatedType))
            {
                Instantiation(instantiatedType, metadata, args);
            }
        }

        void analyzer_NewArrayOperation(IOperation metadata, MetadataEventArgs args)
        {
            ArgumentUtility.CheckNotNull("metadata", metadata);
            ArgumentUtility.CheckNotNull("args", args);

            ITypeDefinition instantiatedType;
            // This has the same operand shape as initobj: Value is cast straight to
            // ITypeReference, and an unresolved type raises nothing.
            if (((ITypeReference)metadata.Value).ResolveType(out instantiatedType))
                Instantiation(instantiatedType, metadata, args);
        }

        void analyzer_NewObjectOperation(IOperation metadata, MetadataEventArgs args)
        {
            ArgumentUtility.CheckNotNull("metadata", metadata);
            ArgumentUtility.CheckNotNull("args", args);

            ITypeDefinition instantiatedType;
            // For newobj the operand is the constructor reference, so the created type is its
            // ContainingType. For example, newobj on a constructor of Foo resolves Foo.
            if (((IMethodReference)metadata.Value).ContainingType.ResolveType(out instantiatedType))
                Instantiation(instantiatedType, metadata, args);
        }
    }
}
