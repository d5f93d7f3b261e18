/*
 * Reports a dependency from each element that carries a custom attribute to the attribute's type.
 * When the attribute type resolves, it becomes the recursive target part, and the element
 * described by the event arguments is the source. Attributes whose type cannot be resolved are
 * skipped without a report.
 */
using Microsoft.Cci;
using System.ComponentModel.Composition;
using DependDB.Analyzer.Base;
using DependDB.Analyzer.Helpers;

namespace DependDB.Analyzer.DependencyDetectors
{
	[Export(typeof(IDependencyDetector))]
	public class AttributeUsageDetector : DependencyDetector
	{
		public override void Subscribe(IAssemblyAnalyzer analyzer)
		{
            Util.ArgumentUtility.CheckNotNull("analyzer", analyzer);

            analyzer.CustomAttribute += analyzer_CustomAttribute;
		}

		private void analyzer_CustomAttribute(ICustomAttribute metadata, MetadataEventArgs args)
		{
            Util.ArgumentUtility.CheckNotNull("metadata", metadata);
            Util.ArgumentUtility.CheckNotNull("args", args);
		
            ITypeDefinition attributeType;
			if (Resolver.ResolveType(metadata.Type, out attributeType))
			{

				RaiseDependenciesFound(args, DependencyHelpers.Create(
					DependencyType.AttributeUsage,
					DependencyPartHelpers.CreateRecursive(args.AssemblyManager, attributeType),
					DependencyPartHelpers.Create(args)));
			}
		}
	}
}
