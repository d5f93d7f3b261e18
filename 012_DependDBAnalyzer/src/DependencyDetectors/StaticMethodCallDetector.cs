using Microsoft.Cci;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace DependDB.Analyzer.DependencyDetectors
{
    /// <summary>
    /// Handles the call opcode, which also covers non-virtual instance calls, so those are recorded
    /// as StaticMethodCall too.
    /// </summary>
    [Export(typeof(Base.IDependencyDetector))]
    public class StaticMethodCallDetector : BaseMethodCallDetector
    {
        protected override IEnumerable<OperationCode> OperationCodes
        {
            get { return new[] { OperationCode.Call }; }
        }

        protected override Base.DependencyType DependencyType
        {
            get { return Base.DependencyType.StaticMethodCall; }
        }
    }
}
