/*
 * Shared base for detectors that report method calls. A subclass names the IL opcodes to watch and
 * the dependency type to record. Each matching operation whose method reference resolves yields
 * one dependency from the call instruction's location to the called method.
 */
using System.Collections.Generic;
using System.Linq;
using DependDB.Analyzer.Base;
using DependDB.Analyzer.Helpers;
using Microsoft.Cci;

namespace DependDB.Analyzer.DependencyDetectors
{
	public abstract class BaseMethodCallDetector : DependencyDetector
	{
		protected abstract IEnumerable<OperationCode> OperationCodes { get; }
		protected abstract DependencyType DependencyType { get; }

		public override void Subscribe(IAssemblyAnalyzer analyzer)
		{
            Util.ArgumentUtility.CheckNotNull("analyzer", analyzer);
	
            // Every opcode a subclass lists must take a method reference as operand, because the
            // handler casts the operand to IMethodReference.
            analyzer.SubscribeToOperation(o => OperationCodes.Contains(o.OperationCode), analyzer_Call);
		}

		private void analyzer_Call(IOperation metadata, MetadataEventArgs args)
		{
            Util.ArgumentUtility.CheckNotNull("metadata", metadata);
            Util.ArgumentUtility.CheckNotNull("args", args);
	
            IMethodDefinition method;
			if (Resolver.ResolveMethod((IMethodReference)metadata.Value, out method))
			{
				// The called method is given no source location; the caller's part is located at
				// the call instruction.
				RaiseDependencyFound(args, DependencyHelpers.Create(DependencyType, 
					DependencyPartHelpers.Create(args.AssemblyManager, method, SourceLocation.Dummy), 
					DependencyPartHelpers.Create(args, SourceLocationHelpers.GetSourceLocation(args, metadata))));
			}
		}
	}
}
