/*
 * Reports a FieldDefinition dependency from each declared field to the type of that field. The
 * target is built recursively from the resolved type. The source is the field definition with its
 * declaration's source location, so a field of type Foo declared in Bar links that field to Foo.
 */
using Microsoft.Cci;
using DependDB.Analyzer.Helpers;
using DependDB.Analyzer.Base;
using System.ComponentModel.Composition;

namespace DependDB.Analyzer.DependencyDetectors
{
	[Export(typeof(IDependencyDetector))]
	public class FieldDefinitionDetector : DependencyDetector
	{
		public override void Subscribe(IAssemblyAnalyzer analyzer)
		{
            Util.ArgumentUtility.CheckNotNull("analyzer", analyzer);

            analyzer.FieldDefinition += analyzer_FieldDefinition;
		}
		void analyzer_FieldDefinition(IFieldDefinition metadata, MetadataEventArgs args)
		{
            Util.ArgumentUtility.CheckNotNull("metadata", metadata);
            Util.ArgumentUtility.CheckNotNull("args", args);

            ITypeDefinition fieldType;
            // A field whose type cannot be resolved is skipped without a report.
            if (Resolver.ResolveType(metadata.Type, out fieldType))
            {
                RaiseDependenciesFound(args, DependencyHelpers.Create(DependencyType.FieldDefinition,
                                                                      DependencyPartHelpers.CreateRecursive(
                                                                          args.AssemblyManager, fieldType),
                                                                      DependencyPartHelpers.Create(args.AssemblyManager,
                                                                                                   metadata,
                                                                                                   SourceLocationHelpers.
                                                                                                       GetSourceLocation(
                                                                                                           args, metadata))));
            }
        }
	}
}
