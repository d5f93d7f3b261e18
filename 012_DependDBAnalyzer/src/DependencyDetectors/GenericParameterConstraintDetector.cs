/*
 * Reports a GenericParameterConstraint dependency for each constraint of each generic parameter.
 * Every constraint type that resolves becomes its own dependency from the context in the event
 * arguments to that type.
 */
using Microsoft.Cci;
using DependDB.Analyzer.Helpers;
using DependDB.Analyzer.Base;
using System.ComponentModel.Composition;

namespace DependDB.Analyzer.DependencyDetectors
{
	[Export(typeof(IDependencyDetector))]
	public class GenericParameterConstraintDetector : DependencyDetector
	{
        public override void Subscribe(IAssemblyAnalyzer analyzer)
		{
            Util.ArgumentUtility.CheckNotNull("analyzer", analyzer);

            analyzer.GenericParameter += analyzer_GenericParameter;
		}

		private void analyzer_GenericParameter(IGenericParameter metadata, MetadataEventArgs args)
		{
            Util.ArgumentUtility.CheckNotNull("metadata", metadata);
            Util.ArgumentUtility.CheckNotNull("args", args);

            // Constraints are handled one by one, so an unresolvable one is skipped while the rest
            // are still reported; where T : IComparable, IDisposable gives two dependencies if
            // both resolve, and a parameter without constraints gives none.
            foreach(var constraint in metadata.Constraints)
            {
               ITypeDefinition constraintType;
               if (Resolver.ResolveType(constraint, out constraintType))
               {
                  RaiseDependenciesFound(args, DependencyHelpers.Create(DependencyType.GenericParameterConstraint,
                                                                        DependencyPartHelpers.CreateRecursive(args.AssemblyManager, constraintType),
                                                                        DependencyPartHelpers.Create(args)));
               }
            }
		}
	}
}
