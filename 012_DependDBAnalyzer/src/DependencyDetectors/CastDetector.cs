/*
 * Reports a Cast dependency for every castclass instruction whose target type resolves. It points
 * from the instruction's location in the containing method to the recursive target part built from
 * that type.
 */
using System.Linq;
using Microsoft.Cci;
using DependDB.Analyzer.Base;
using DependDB.Analyzer.Helpers;
using System.ComponentModel.Composition;

namespace DependDB.Analyzer.DependencyDetectors
{
	[Export(typeof(IDependencyDetector))]
	public class CastDetector : DependencyDetector
	{
		public override void Subscribe(IAssemblyAnalyzer analyzer)
		{
            Util.ArgumentUtility.CheckNotNull("analyzer", analyzer);

            // Only castclass is watched; its operand is the type reference that the handler casts
            // and resolves.
            analyzer.SubscribeToOperation(o => o.OperationCode == OperationCode.Castclass, analyzer_Operation);
		}

		private void analyzer_Operation(IOperation metadata, MetadataEventArgs args)
		{
            Util.ArgumentUtility.CheckNotNull("metadata", metadata);
            Util.ArgumentUtility.CheckNotNull("args", args);

            ITypeDefinition castTo;
			if (Resolver.ResolveType((ITypeReference)metadata.Value, out castTo))
			{
				RaiseDependenciesFound(args, DependencyHelpers.Create(DependencyType.Cast,
					DependencyPartHelpers.CreateRecursive(args.AssemblyManager, castTo),
					DependencyPartHelpers.Create(args, SourceLocationHelpers.GetSourceLocation(args, metadata))));
			}
		}
	}
}
