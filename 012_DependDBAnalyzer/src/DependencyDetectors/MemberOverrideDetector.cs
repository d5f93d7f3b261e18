/*
 * Handles MethodDefinition events and reports, for each visited method, the base-class method it
 * overrides implicitly and any methods it overrides explicitly. The visited method's part is built
 * once and serves as the second part of every dependency raised.
 */
using DependDB.Analyzer.Base;
using DependDB.Analyzer.Helpers;
using DependDB.Util;
using DependDB.Xml;
using DependDB.Xml.Enums;
using Microsoft.Cci;
using System.ComponentModel.Composition;

namespace DependDB.Analyzer.DependencyDetectors
{
    /// <summary>
    /// Reports MemberOverride both for implicit overrides of base class virtuals and for explicit
    /// overrides from the method-impl table.
    /// </summary>
    [Export(typeof(IDependencyDetector))]
    public class MemberOverrideDetector : DependencyDetector
    {
        public override void Subscribe(IAssemblyAnalyzer analyzer)
        {
            ArgumentUtility.CheckNotNull("analyzer", analyzer);
            analyzer.MethodDefinition += new MetadataEventHandler<IMethodDefinition>(analyzer_MethodDefinition);
        }

        void analyzer_MethodDefinition(IMethodDefinition metadata, MetadataEventArgs args)
        {
            ArgumentUtility.CheckNotNull("metadata", metadata);
            ArgumentUtility.CheckNotNull("args", args);

            var methodPart = DependencyPartHelpers.Create(args.AssemblyManager, metadata,
                SourceLocationHelpers.GetSourceLocation(args, metadata));

            // Dummy.Method marks "no implicitly overridden method". The cast to an interface makes
            // the comparison a reference check, so only a real method raises a dependency.
            var implicitOverride = MemberHelper.GetImplicitlyOverriddenBaseClassMethod(metadata);

            if ((IMethodDefinition)Dummy.Method != implicitOverride)
            {
                // The implicit branch gives the base method SourceLocation.Dummy and does not
                // apply the Unknown type-kind filter used below.
                RaiseDependencyFound(args, DependencyHelpers.Create(DependencyType.MemberOverride,
                    DependencyPartHelpers.Create(args.AssemblyManager, implicitOverride, SourceLocation.Dummy),
                    methodPart));
            }

            DependencyPart baseMethod;
            foreach (var baseMeth in MemberHelper.GetExplicitlyOverriddenMethods(metadata).ResolveMethods())
            {
                // Explicit targets get their own source location, and those whose type kind comes
                // out Unknown are skipped. A method can therefore raise one implicit and several
                // explicit MemberOverride dependencies.
                baseMethod = DependencyPartHelpers.Create(args.AssemblyManager, baseMeth, SourceLocationHelpers.GetSourceLocation(args, baseMeth));

                if (TypeTypeEnum.Unknown != baseMethod.typeType)
                {
                    RaiseDependencyFound(args, DependencyHelpers.Create(DependencyType.MemberOverride,
                        baseMethod,
                        methodPart));
                }
            }
        }
    }
}
