/*
 * Registers with an assembly analyzer for ldtoken operations and reports a TypeOf dependency
 * whenever the loaded token resolves to a type definition. Subscribe must run first; the analyzer
 * then calls analyzer_Operation for each matching operation, which resolves the type and raises
 * one dependency from the operation's source location to that type.
 */
using DependDB.Analyzer.Base;
using DependDB.Analyzer.Helpers;
using DependDB.Util;
using System.ComponentModel.Composition;
using Microsoft.Cci;

namespace DependDB.Analyzer.DependencyDetectors
{
	/// <summary>
	/// Detects dependencies created by operations of type <see cref="OperationCode.Ldtoken"/> 
	/// and calls the RaiseDependenciesFound hook method when such a dependency was found.
	/// </summary>	
	[Export(typeof (IDependencyDetector))]
	public class TypeOfDetector : DependencyDetector
	{
		public override void Subscribe(IAssemblyAnalyzer analyzer)
		{
			ArgumentUtility.CheckNotNull("analyzer", analyzer);
			// The predicate means the handler only ever sees Ldtoken operations.
			analyzer.SubscribeToOperation(o => o.OperationCode == OperationCode.Ldtoken, analyzer_Operation);
		}

		private void analyzer_Operation(IOperation metadata, MetadataEventArgs args)
		{
			ArgumentUtility.CheckNotNull("metadata", metadata);
			ArgumentUtility.CheckNotNull("args", args);

			// Ldtoken can also load field or method tokens; those values are not type references
			// and are skipped.
			var typeReference = metadata.Value as ITypeReference;
			if (typeReference == null) return;

			ITypeDefinition foundType;
			// If the type cannot be resolved, no dependency is raised.
			if (Resolver.ResolveType(typeReference, out foundType))
			{
				RaiseDependenciesFound(args, DependencyHelpers.Create(DependencyType.TypeOf,
				                                                      DependencyPartHelpers.CreateRecursive(args.AssemblyManager, foundType),
				                                                      DependencyPartHelpers.Create(args, SourceLocationHelpers.GetSourceLocation(args, metadata))
				                       )
					);
			}
		}
	}
}
