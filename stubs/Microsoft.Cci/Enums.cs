// Stand-in for the CCI metadata and code model (no registry serves it): the enumerations DependDB compares with.
using System;

namespace Microsoft.Cci
{
    /// <summary>
    /// The IL opcodes DependDB's detectors filter on, named as Mono.Cecil names them; every other opcode is Other.
    /// </summary>
    public enum OperationCode
    {
        Other,
        Call,
        Callvirt,
        Newobj,
        Newarr,
        Initobj,
        Castclass,
        Isinst,
        Ldtoken,
        Ldfld,
        Ldflda,
        Stfld,
        Ldsfld,
        Ldsflda,
        Stsfld
    }

    public enum HandlerKind
    {
        Catch,
        Filter,
        Finally,
        Fault
    }

    /// <summary>Numbered as the field access bits of the metadata.</summary>
    public enum TypeMemberVisibility
    {
        Default,
        Private,
        FamilyAndAssembly,
        Assembly,
        Family,
        FamilyOrAssembly,
        Public
    }

    [Flags]
    public enum NameFormattingOptions
    {
        None = 0,

        /// <summary>Appends a definition's parameter names or an instance's arguments in angle brackets.</summary>
        TypeParameters = 1,

        /// <summary>Joins nested type names with '+'.</summary>
        UseReflectionStyleForNestedTypeNames = 2
    }
}
