/*
 * Reports an EventDefinition dependency from each declared event to its delegate type. When the
 * delegate type resolves, it is the recursive target part. The event definition itself, with its
 * own source location, is the source.
 */
using Microsoft.Cci;
using DependDB.Analyzer.Helpers;
using DependDB.Analyzer.Base;
using System.ComponentModel.Composition;

namespace DependDB.Analyzer.DependencyDetectors
{
	[Export(typeof(IDependencyDetector))]
	public class EventDeclarationDetector : DependencyDetector
	{
		public override void Subscribe(IAssemblyAnalyzer analyzer)
		{
            Util.ArgumentUtility.CheckNotNull("analyzer", analyzer);
            
            analyzer.EventDefinition += analyzer_EventDefinition;
		}

		private void analyzer_EventDefinition(IEventDefinition metadata, MetadataEventArgs args)
		{
            Util.ArgumentUtility.CheckNotNull("metadata", metadata);
            Util.ArgumentUtility.CheckNotNull("args", args);
            
            ITypeDefinition eventDelegateType;
			if (Resolver.ResolveType(metadata.Type, out eventDelegateType))
			{
				RaiseDependenciesFound(args, DependencyHelpers.Create(DependencyType.EventDefinition,
                       DependencyPartHelpers.CreateRecursive(args.AssemblyManager, eventDelegateType),
                       DependencyPartHelpers.Create(args.AssemblyManager, metadata, SourceLocationHelpers.GetSourceLocation(args, metadata))));
			}
		}
	}
}
