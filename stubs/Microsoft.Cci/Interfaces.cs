// Stand-in for the CCI metadata and code model (no registry serves it): the interfaces DependDB's analyzer and
// source locator call, with only the members they read. The objects behind them wrap Mono.Cecil (CecilModel).
using System;
using System.Collections.Generic;

namespace Microsoft.Cci
{
    public interface IName
    {
        string Value { get; }
    }

    /// <summary>An opaque place in metadata or IL that a PdbReader maps to source lines.</summary>
    public interface ILocation
    {
    }

    public interface IObjectWithLocations
    {
        IEnumerable<ILocation> Locations { get; }
    }

    public interface IMetadataObjectWithToken
    {
        uint TokenValue { get; }
    }

    public interface ITokenResolver
    {
        /// <summary>The definition with this token in the resolver's module, or null.</summary>
        object GetObjectForToken(uint token);
    }

    public interface IMetadataHost
    {
        /// <summary>Dummy.Unit when the file is missing or no assembly.</summary>
        IUnit LoadUnitFrom(string location);
    }

    public interface IUnit
    {
    }

    public interface IModule : IUnit
    {
        IAssembly ContainingAssembly { get; }

        /// <summary>Every type of the module, nested ones included.</summary>
        IEnumerable<INamedTypeDefinition> GetAllTypes();
    }

    public interface IAssembly : IModule
    {
        IName Name { get; }
        IEnumerable<byte> PublicKeyToken { get; }
        Version Version { get; }
        string Culture { get; }
        string Location { get; }
        AssemblyIdentity AssemblyIdentity { get; }
    }

    public interface ITypeReference
    {
        /// <summary>Dummy.TypeDefinition when the type cannot be found.</summary>
        ITypeDefinition ResolvedType { get; }

        /// <summary>Calls the one Visit overload that fits this kind of type, without visiting anything else.</summary>
        void Dispatch(IMetadataVisitor visitor);
    }

    public interface INamedTypeReference : ITypeReference
    {
        new INamedTypeDefinition ResolvedType { get; }
    }

    public interface ITypeDefinition : ITypeReference, IObjectWithLocations
    {
        /// <summary>The type's own parameters, not those repeated from enclosing types.</summary>
        IEnumerable<IGenericTypeParameter> GenericParameters { get; }
        bool IsEnum { get; }
        bool IsInterface { get; }
        bool IsStruct { get; }

        /// <summary>Methods, fields, properties and events.</summary>
        IEnumerable<ITypeDefinitionMember> Members { get; }
    }

    public interface INamedTypeDefinition : ITypeDefinition
    {
        IEnumerable<ITypeReference> BaseClasses { get; }

        /// <summary>The interfaces listed on this type.</summary>
        IEnumerable<ITypeReference> Interfaces { get; }
    }

    public interface INestedTypeDefinition : INamedTypeDefinition
    {
        ITypeDefinition ContainingTypeDefinition { get; }
    }

    public interface ISpecializedNestedTypeDefinition : INestedTypeDefinition
    {
        INestedTypeDefinition UnspecializedVersion { get; }
    }

    public interface IGenericTypeInstanceReference : ITypeReference
    {
        INamedTypeReference GenericType { get; }

        /// <summary>The arguments of every nesting level, outermost first.</summary>
        IEnumerable<ITypeReference> GenericArguments { get; }
    }

    public interface IGenericTypeInstance : ITypeDefinition, IGenericTypeInstanceReference
    {
    }

    public interface IGenericParameterReference : ITypeReference
    {
    }

    public interface IGenericParameter : ITypeDefinition
    {
        IName Name { get; }
        IEnumerable<ITypeReference> Constraints { get; }
    }

    public interface IGenericTypeParameter : IGenericParameter
    {
    }

    public interface IGenericMethodParameter : IGenericParameter
    {
        ushort Index { get; }
    }

    public interface IArrayTypeReference : ITypeReference
    {
        ITypeReference ElementType { get; }
    }

    public interface IPointerTypeReference : ITypeReference
    {
        ITypeReference TargetType { get; }
    }

    public interface IManagedPointerTypeReference : ITypeReference
    {
        ITypeReference TargetType { get; }
    }

    public interface ICustomModifier
    {
        ITypeReference Modifier { get; }
    }

    public interface IModifiedTypeReference : ITypeReference
    {
        ITypeReference UnmodifiedType { get; }
        IEnumerable<ICustomModifier> CustomModifiers { get; }
    }

    public interface IAliasForType
    {
        ITypeReference AliasedType { get; }
    }

    public interface ITypeDefinitionMember : IObjectWithLocations
    {
        ITypeDefinition ContainingTypeDefinition { get; }
        IName Name { get; }
    }

    public interface IMethodReference
    {
        /// <summary>The unspecialized definition, or Dummy.MethodDefinition.</summary>
        IMethodDefinition ResolvedMethod { get; }
        ITypeReference ContainingType { get; }
    }

    public interface IGenericMethodInstanceReference : IMethodReference
    {
    }

    public interface IMethodDefinition : IMethodReference, ITypeDefinitionMember
    {
        bool IsSpecialName { get; }
        bool IsStatic { get; }
        bool IsConstructor { get; }

        /// <summary>The return type.</summary>
        ITypeReference Type { get; }
        ushort GenericParameterCount { get; }
        IEnumerable<IGenericMethodParameter> GenericParameters { get; }
        ushort ParameterCount { get; }
        IEnumerable<IParameterDefinition> Parameters { get; }
        IMethodBody Body { get; }
    }

    public interface IGenericMethodInstance : IMethodDefinition
    {
        IMethodReference GenericMethod { get; }
    }

    public interface ISpecializedMethodDefinition : IMethodDefinition
    {
        IMethodDefinition UnspecializedVersion { get; }
    }

    public interface IParameterDefinition
    {
        IName Name { get; }
        ITypeReference Type { get; }
    }

    public interface IFieldReference
    {
        /// <summary>A dummy field, not null, when the field cannot be found.</summary>
        IFieldDefinition ResolvedField { get; }
    }

    public interface IFieldDefinition : IFieldReference, ITypeDefinitionMember
    {
        ITypeReference Type { get; }
        bool IsStatic { get; }
        bool IsSpecialName { get; }
        TypeMemberVisibility Visibility { get; }
    }

    public interface ISpecializedFieldDefinition : IFieldDefinition
    {
        IFieldDefinition UnspecializedVersion { get; }
    }

    public interface IPropertyDefinition : ITypeDefinitionMember
    {
        ITypeReference Type { get; }
        bool IsStatic { get; }
        bool IsSpecialName { get; }

        /// <summary>The indexer parameters.</summary>
        IEnumerable<IParameterDefinition> Parameters { get; }
    }

    public interface ISpecializedPropertyDefinition : IPropertyDefinition
    {
        IPropertyDefinition UnspecializedVersion { get; }
    }

    public interface IEventDefinition : ITypeDefinitionMember
    {
        /// <summary>The delegate type.</summary>
        ITypeReference Type { get; }
        bool IsSpecialName { get; }
    }

    public interface ISpecializedEventDefinition : IEventDefinition
    {
        IEventDefinition UnspecializedVersion { get; }
    }

    public interface ILocalDefinition : IObjectWithLocations
    {
        ITypeReference Type { get; }
        IMethodDefinition MethodDefinition { get; }
    }

    public interface ICustomAttribute
    {
        ITypeReference Type { get; }
    }

    /// <summary>A System.Type value of a custom attribute argument.</summary>
    public interface IMetadataTypeOf : IObjectWithLocations
    {
        ITypeReference TypeToGet { get; }
    }

    public interface IMethodBody
    {
        IMethodDefinition MethodDefinition { get; }

        /// <summary>One operation per IL instruction, in IL order.</summary>
        IEnumerable<IOperation> Operations { get; }
    }

    public interface IOperation
    {
        OperationCode OperationCode { get; }

        /// <summary>The operand: an IMethodReference, ITypeReference or IFieldReference for member and type operands.</summary>
        object Value { get; }
        uint Offset { get; }
        ILocation Location { get; }
    }

    public interface IOperationExceptionInformation
    {
        HandlerKind HandlerKind { get; }
        uint HandlerStartOffset { get; }
        ITypeReference ExceptionType { get; }
    }

    public interface IDocument
    {
        /// <summary>The source file path as the symbol file records it.</summary>
        string Location { get; }
    }

    public interface ISourceDocument : IDocument
    {
        /// <summary>The whole document as a source location.</summary>
        ISourceLocation SourceLocation { get; }
    }

    public interface ISourceLocation
    {
        ISourceDocument SourceDocument { get; }
    }

    public interface IPrimarySourceLocation
    {
        int StartLine { get; }
        ISourceDocument PrimarySourceDocument { get; }
        IDocument Document { get; }
    }
}
