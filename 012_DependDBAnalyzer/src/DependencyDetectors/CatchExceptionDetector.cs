/*
 * Reports a CatchException dependency for each catch handler whose exception type resolves. It
 * points from the first instruction of the handler to the caught exception type.
 */
using System.ComponentModel.Composition;
using System.Linq;
using DependDB.Analyzer.Base;
using DependDB.Analyzer.Helpers;
using Microsoft.Cci;

namespace DependDB.Analyzer.DependencyDetectors
{
	[Export(typeof(IDependencyDetector))]
	public class CatchExceptionDetector : DependencyDetector
	{
		public override void Subscribe(IAssemblyAnalyzer analyzer)
		{
			analyzer.OperationExceptionInformation += analyzer_OperationExceptionInformation;
		}

		private void analyzer_OperationExceptionInformation(IOperationExceptionInformation metadata, MetadataEventArgs args)
		{
		    Util.ArgumentUtility.CheckNotNull("metadata", metadata);
            Util.ArgumentUtility.CheckNotNull("args", args);
            // Only catch handlers are reported; finally, fault and filter handlers are ignored.
            if (metadata.HandlerKind != HandlerKind.Catch)
            {
                return;
            }
            // The handler's start offset picks the instruction whose source location stands for
            // the catch; Single throws if no operation, or more than one, sits at that offset.
            IOperation catchOperation = args.ContainingMethod.Body.Operations.Single(o => o.Offset == metadata.HandlerStartOffset);

			ITypeDefinition exceptionType;
			if (Resolver.ResolveType(metadata.ExceptionType, out exceptionType))
			{
				RaiseDependenciesFound(args, DependencyHelpers.Create(DependencyType.CatchException,
					DependencyPartHelpers.CreateRecursive(args.AssemblyManager, exceptionType), 
					DependencyPartHelpers.Create(args, SourceLocationHelpers.GetSourceLocation(args, catchOperation))));
			}
		}
	}
}
