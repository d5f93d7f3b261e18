// Stand-in for the CCI metadata and code model (no registry serves it): the static helpers, dummies and
// assembly identities DependDB calls, working on the Mono.Cecil wrappers of CecilModel.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Cci.CecilModel;

namespace Microsoft.Cci
{
    /// <summary>
    /// The objects that stand for what could not be found; callers test for them by reference.
    /// </summary>
    public class Dummy
    {
        private static readonly DummyObject s_instance = new DummyObject();

        public static IAssembly Unit { get { return s_instance; } }
        public static INamedTypeDefinition TypeDefinition { get { return s_instance; } }
        public static ITypeReference TypeReference { get { return s_instance; } }
        public static IMethodDefinition MethodDefinition { get { return s_instance; } }
        public static IMethodReference Method { get { return s_instance; } }
        internal static IFieldDefinition Field { get { return s_instance; } }

        /// <summary>
        /// One object serves as every dummy. The dummy field is private, so callers that skip private fields
        /// skip it too.
        /// </summary>
        private sealed class DummyObject : Dummy, IAssembly, INamedTypeDefinition, IMethodDefinition, IFieldDefinition
        {
            private static readonly IName s_name = new Name("Dummy");

            public IName Name { get { return s_name; } }
            public IEnumerable<byte> PublicKeyToken { get { return new byte[0]; } }
            public Version Version { get { return new Version(0, 0, 0, 0); } }
            public string Culture { get { return ""; } }
            public string Location { get { return ""; } }
            public AssemblyIdentity AssemblyIdentity { get { return new AssemblyIdentity(s_name, "", Version, PublicKeyToken, ""); } }
            public IAssembly ContainingAssembly { get { return this; } }
            public IEnumerable<INamedTypeDefinition> GetAllTypes() { return Enumerable.Empty<INamedTypeDefinition>(); }
            public ITypeDefinition ResolvedType { get { return this; } }
            public void Dispatch(IMetadataVisitor visitor) { visitor.Visit((INamedTypeDefinition)this); }
            public IEnumerable<IGenericTypeParameter> GenericParameters { get { return Enumerable.Empty<IGenericTypeParameter>(); } }
            public bool IsEnum { get { return false; } }
            public bool IsInterface { get { return false; } }
            public bool IsStruct { get { return false; } }
            public IEnumerable<ITypeDefinitionMember> Members { get { return Enumerable.Empty<ITypeDefinitionMember>(); } }
            public IEnumerable<ILocation> Locations { get { return Enumerable.Empty<ILocation>(); } }
            public IEnumerable<ITypeReference> BaseClasses { get { return Enumerable.Empty<ITypeReference>(); } }
            public IEnumerable<ITypeReference> Interfaces { get { return Enumerable.Empty<ITypeReference>(); } }
            public IMethodDefinition ResolvedMethod { get { return this; } }
            public ITypeReference ContainingType { get { return this; } }
            public ITypeDefinition ContainingTypeDefinition { get { return this; } }
            public bool IsSpecialName { get { return false; } }
            public bool IsStatic { get { return false; } }
            public bool IsConstructor { get { return false; } }
            public ITypeReference Type { get { return this; } }
            public ushort GenericParameterCount { get { return 0; } }
            IEnumerable<IGenericMethodParameter> IMethodDefinition.GenericParameters { get { return Enumerable.Empty<IGenericMethodParameter>(); } }
            public ushort ParameterCount { get { return 0; } }
            public IEnumerable<IParameterDefinition> Parameters { get { return Enumerable.Empty<IParameterDefinition>(); } }
            public IMethodBody Body { get { return null; } }
            public IFieldDefinition ResolvedField { get { return this; } }
            public TypeMemberVisibility Visibility { get { return TypeMemberVisibility.Private; } }
            public override string ToString() { return "Dummy"; }
        }
    }

    public static class GlobalLock
    {
        public static readonly object LockingObject = new object();
    }

    public static class IteratorHelper
    {
        public static bool EnumerableIsNotEmpty<T>(IEnumerable<T> enumerable)
        {
            return enumerable != null && enumerable.Any();
        }
    }

    /// <summary>
    /// The identity of an assembly: simple name, culture, version and public key token (equality uses these),
    /// and the file it was loaded from ("" when unknown).
    /// </summary>
    public sealed class AssemblyIdentity
    {
        public AssemblyIdentity(IName name, string culture, Version version, IEnumerable<byte> publicKeyToken, string location)
        {
            Name = name;
            Culture = culture ?? "";
            Version = version ?? new Version(0, 0, 0, 0);
            PublicKeyToken = (publicKeyToken ?? new byte[0]).ToArray();
            Location = location ?? "";
        }

        public IName Name { get; private set; }
        public string Culture { get; private set; }
        public Version Version { get; private set; }
        public IEnumerable<byte> PublicKeyToken { get; private set; }
        public string Location { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as AssemblyIdentity;
            return other != null
                && string.Equals(Name.Value, other.Name.Value, StringComparison.OrdinalIgnoreCase)
                && string.Equals(Culture, other.Culture, StringComparison.OrdinalIgnoreCase)
                && Version.Equals(other.Version)
                && PublicKeyToken.SequenceEqual(other.PublicKeyToken);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Name.Value) ^ Version.GetHashCode();
        }
    }

    public static class TypeHelper
    {
        /// <summary>The assembly that defines the type (the outermost type's, for nested ones).</summary>
        public static IUnit GetDefiningUnit(ITypeDefinition typeDefinition)
        {
            var type = typeDefinition as TypeBase;
            return type == null ? Dummy.Unit : type.Model.Assembly(type.Cecil.Module.Assembly);
        }

        /// <summary>
        /// The full name: namespace segments joined with '.', nested types with '+', no arity suffix, no
        /// whitespace, built-in types by their CLR names (System.Int32). With TypeParameters each level carries
        /// its own parameter names (definitions) or arguments (instances) in angle brackets, comma-separated;
        /// arrays end in [] ([,] for rank 2), pointers in *, by-refs in &amp;; generic parameters are their names.
        /// </summary>
        public static string GetTypeName(ITypeDefinition type, NameFormattingOptions formattingOptions)
        {
            var wrapper = type as TypeBase;
            return wrapper == null ? "Dummy" : TypeNames.Format(wrapper.Cecil, (formattingOptions & NameFormattingOptions.TypeParameters) != 0);
        }
    }

    public static class MemberHelper
    {
        /// <summary>
        /// The nearest base class method with the same name and signature that this virtual method overrides
        /// (not a new slot), or Dummy.Method.
        /// </summary>
        public static IMethodDefinition GetImplicitlyOverriddenBaseClassMethod(IMethodDefinition method)
        {
            var wrapper = method as MethodDef;
            if (wrapper == null || !wrapper.Def.IsVirtual || wrapper.Def.IsNewSlot)
                return Dummy.MethodDefinition;
            var found = Signatures.FindOverridden(wrapper.Def);
            return found == null ? Dummy.MethodDefinition : (IMethodDefinition)wrapper.Model.Method(found);
        }

        /// <summary>The methods this method explicitly overrides or implements (its MethodImpl entries).</summary>
        public static IEnumerable<IMethodReference> GetExplicitlyOverriddenMethods(IMethodDefinition method)
        {
            var wrapper = method as MethodDef;
            if (wrapper == null)
                return Enumerable.Empty<IMethodReference>();
            return wrapper.Def.Overrides.Select(wrapper.Model.Method).ToList();
        }

        /// <summary>
        /// The methods of the interfaces listed on the method's type that this public method implements by name
        /// and signature.
        /// </summary>
        public static IEnumerable<IMethodDefinition> GetImplicitlyImplementedInterfaceMethods(IMethodDefinition method)
        {
            var wrapper = method as MethodDef;
            if (wrapper == null || !wrapper.Def.IsPublic || wrapper.Def.IsStatic)
                return Enumerable.Empty<IMethodDefinition>();
            return Signatures.FindImplemented(wrapper.Def).Select(m => (IMethodDefinition)wrapper.Model.Method(m)).ToList();
        }
    }
}
