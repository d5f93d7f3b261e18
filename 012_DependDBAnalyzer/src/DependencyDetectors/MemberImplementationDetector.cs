/*
 * Reports which members a method implements, using two handlers attached to the MethodDefinition
 * event, so every visited method is checked twice. One pass looks for interface methods it
 * implements implicitly, the other for methods it names as explicit overrides. Both feed their
 * candidates into MemberImplementation, which raises one dependency per candidate, with the
 * candidate as the first part and the visited method as the second.
 */
using DependDB.Analyzer.Base;
using DependDB.Analyzer.Helpers;
using DependDB.Util;
using DependDB.Xml;
using DependDB.Xml.Enums;
using Microsoft.Cci;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace DependDB.Analyzer.DependencyDetectors
{
    [Export(typeof(IDependencyDetector))]
    public class MemberImplementationDetector : DependencyDetector
    {
        public override void Subscribe(IAssemblyAnalyzer analyzer)
        {
            ArgumentUtility.CheckNotNull("analyzer", analyzer);
            analyzer.MethodDefinition += new MetadataEventHandler<IMethodDefinition>(analyzer_ImplicitMemberImplementation);
            // Both handlers receive the same method, and nothing here removes a member that both
            // lookups return, so such a member would be raised once per handler.
            analyzer.MethodDefinition += new MetadataEventHandler<IMethodDefinition>(analyzer_ExplicitMemberImplementation);
        }

        void analyzer_ExplicitMemberImplementation(IMethodDefinition metadata, MetadataEventArgs args)
        {
            ArgumentUtility.CheckNotNull("metadata", metadata);
            ArgumentUtility.CheckNotNull("args", args);

            // Explicit overrides arrive as references and are turned into definitions by
            // ResolveMethods before use.
            MemberImplementation(MemberHelper.GetExplicitlyOverriddenMethods(metadata).ResolveMethods(), metadata, args);
        }

        void analyzer_ImplicitMemberImplementation(IMethodDefinition metadata, MetadataEventArgs args)
        {
            ArgumentUtility.CheckNotNull("metadata", metadata);
            ArgumentUtility.CheckNotNull("args", args);

            // Implicitly implemented interface methods already come back as definitions, so there
            // is no resolving step here.
            MemberImplementation(MemberHelper.GetImplicitlyImplementedInterfaceMethods(metadata), metadata, args);
        }

        /// <summary>
        /// Raises MemberImplementation for each given member whose type kind is known; members of
        /// an Unknown type kind produce nothing.
        /// </summary>
        private void MemberImplementation(IEnumerable<IMethodDefinition> members, IMethodDefinition metadata, MetadataEventArgs args)
        {
            // The visited method's location is computed once and reused for every dependency,
            // while candidate members get SourceLocation.Dummy instead.
            var loc = SourceLocationHelpers.GetSourceLocation(args, metadata);

            DependencyPart member;
            foreach (var implicitMember in members)
            {
                member = DependencyPartHelpers.Create(args.AssemblyManager, implicitMember, SourceLocation.Dummy);
                if (TypeTypeEnum.Unknown != member.typeType)
                {
                    RaiseDependencyFound(args, DependencyHelpers.Create(DependencyType.MemberImplementation,
                        member,
                        DependencyPartHelpers.Create(args.AssemblyManager, metadata, loc)
                        ));
                }
            }
        }
    }
}
