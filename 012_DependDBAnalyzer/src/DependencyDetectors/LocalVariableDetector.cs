/*
 * Subscribes to LocalDefinition events. For each local whose type resolves, it raises a
 * LocalVariableDefinition dependency built from the local's type, created recursively, and the
 * method that owns the local.
 */
using DependDB.Analyzer.Base;
using DependDB.Analyzer.Helpers;
using DependDB.Util;
using Microsoft.Cci;
using System.ComponentModel.Composition;

namespace DependDB.Analyzer.DependencyDetectors
{
    /// <summary>
    /// Records a LocalVariableDefinition dependency from the method that declares a local to the local's type.
    /// </summary>
    [Export(typeof(IDependencyDetector))]
    public class LocalVariableDetector : DependencyDetector
    {
        public override void Subscribe(IAssemblyAnalyzer analyzer)
        {
            ArgumentUtility.CheckNotNull("analyzer", analyzer);
            analyzer.LocalDefinition += new MetadataEventHandler<ILocalDefinition>(analyzer_LocalDefinition);
        }

        void analyzer_LocalDefinition(ILocalDefinition metadata, MetadataEventArgs args)
        {
            ArgumentUtility.CheckNotNull("metadata", metadata);
            ArgumentUtility.CheckNotNull("args", args);
            
            ITypeDefinition definedType;
            // A local whose type does not resolve yields no dependency and no error.
            if (metadata.Type.ResolveType(out definedType))
            {
                RaiseDependenciesFound(args, DependencyHelpers.Create(DependencyType.LocalVariableDefinition,
                    DependencyPartHelpers.CreateRecursive(args.AssemblyManager, definedType),
                    DependencyPartHelpers.Create(args.AssemblyManager, metadata.MethodDefinition,
                    SourceLocationHelpers.GetSourceLocation(args, metadata))));
            }
        }
    }
}
