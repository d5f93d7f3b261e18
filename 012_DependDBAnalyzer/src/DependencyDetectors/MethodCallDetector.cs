/*
 * Configures BaseMethodCallDetector to treat callvirt operations as MethodCall dependencies by
 * overriding its opcode list and dependency type; this class holds no other logic.
 */
using Microsoft.Cci;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace DependDB.Analyzer.DependencyDetectors
{
    [Export(typeof(Base.IDependencyDetector))]
    public class MethodCallDetector : BaseMethodCallDetector
    {
        protected override IEnumerable<OperationCode> OperationCodes
        {
            get { return new[] { OperationCode.Callvirt }; }
        }

        protected override Base.DependencyType DependencyType
        {
            get { return Base.DependencyType.MethodCall; }
        }
    }
}
