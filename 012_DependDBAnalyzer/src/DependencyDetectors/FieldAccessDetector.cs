/*
 * Reports a dependency for each instruction that reads a field, takes its address or stores to it.
 * Instance accesses are recorded as FieldAccess and static accesses as StaticFieldAccess. Both
 * handlers share FieldDependency, which resolves the field and skips unresolved and private
 * fields. It then links the field definition to the accessing context.
 */
using System.Collections.Generic;
using Microsoft.Cci;
using DependDB.Analyzer.Helpers;
using DependDB.Analyzer.Base;
using System.ComponentModel.Composition;

namespace DependDB.Analyzer.DependencyDetectors
{
	[Export(typeof(IDependencyDetector))]
	public class FieldAccessDetector : DependencyDetector
	{
		public override void Subscribe(IAssemblyAnalyzer analyzer)
		{
            Util.ArgumentUtility.CheckNotNull("analyzer", analyzer);
            
                var fieldAccessOps = new List<OperationCode>
                {
                    OperationCode.Ldfld,
                    OperationCode.Ldflda,
                    OperationCode.Stfld,
                };
                
                var staticFieldAccessOps = new List<OperationCode>
                {
                    OperationCode.Ldsfld,
                    OperationCode.Ldsflda,
                    OperationCode.Stsfld,
                };

                // The two opcode sets are disjoint, so each field instruction reaches one of these
                // handlers, and that handler fixes the dependency type.
                analyzer.SubscribeToOperation(o => fieldAccessOps.Contains(o.OperationCode), analyzer_FieldAccess);
                    analyzer.SubscribeToOperation(o => staticFieldAccessOps.Contains(o.OperationCode), analyzer_StaticFieldAccess);
		}

		private void analyzer_StaticFieldAccess(IOperation metadata, MetadataEventArgs args)
		{
		    Util.ArgumentUtility.CheckNotNull("metadata", metadata);
            Util.ArgumentUtility.CheckNotNull("args", args);
            
            this.FieldDependency(metadata, args, DependencyType.StaticFieldAccess);
		}
        
		private void analyzer_FieldAccess(IOperation metadata, MetadataEventArgs args)
		{
            Util.ArgumentUtility.CheckNotNull("metadata", metadata);
            Util.ArgumentUtility.CheckNotNull("args", args);
            
            this.FieldDependency(metadata, args, DependencyType.FieldAccess);
		}
        
        private void FieldDependency(IOperation metadata, MetadataEventArgs args, DependencyType dependencyType)
		{
			// ResolvedField on an unresolvable reference gives a dummy rather than null; it is
			// skipped like the unresolvable targets of the other detectors.
			IFieldDefinition field = ((IFieldReference)metadata.Value).ResolvedField;
            // Only non-private fields are recorded; for example, a ldfld of a private field adds
            // nothing, and a dummy is rejected before its visibility is read.
            if (field is Dummy || field.Visibility == TypeMemberVisibility.Private) return;

            // The location attached here is the field's own declaration, not the accessing
            // instruction, and the source part carries only the accessing context from args.
            RaiseDependencyFound(args, DependencyHelpers.Create(dependencyType,
                                                                DependencyPartHelpers.Create(args.AssemblyManager, field,
                                                                                             SourceLocationHelpers.GetSourceLocation(
                                                                                                 args, field)),
                                                                DependencyPartHelpers.Create(args)));
		}
	}
}
