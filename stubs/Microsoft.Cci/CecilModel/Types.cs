// Stand-in for the CCI metadata and code model (no registry serves it): the CCI type objects over Mono.Cecil
// types. Definitions, generic instances, parameters, arrays, pointers and modified types resolve to themselves;
// a plain reference resolves through the host.
using System.Collections.Generic;
using System.Linq;
using Mono.Cecil;

namespace Microsoft.Cci.CecilModel
{
    internal abstract class TypeBase : ITypeDefinition, IMetadataObjectWithToken
    {
        protected TypeBase(Model model, TypeReference cecil)
        {
            Model = model;
            Cecil = cecil;
        }

        public Model Model { get; private set; }
        public TypeReference Cecil { get; private set; }

        public virtual ITypeDefinition ResolvedType { get { return this; } }
        public abstract void Dispatch(IMetadataVisitor visitor);
        public virtual IEnumerable<IGenericTypeParameter> GenericParameters { get { return Enumerable.Empty<IGenericTypeParameter>(); } }
        public virtual bool IsEnum { get { return false; } }
        public virtual bool IsInterface { get { return false; } }
        public virtual bool IsStruct { get { return false; } }
        public virtual IEnumerable<ITypeDefinitionMember> Members { get { return Enumerable.Empty<ITypeDefinitionMember>(); } }
        /// <summary>
        /// Every type object here reports no locations, whereas CCI's metadata reader gives a type
        /// definition a location in its module.
        /// </summary>
        public IEnumerable<ILocation> Locations { get { return Enumerable.Empty<ILocation>(); } }
        public uint TokenValue { get { return Cecil.MetadataToken.ToUInt32(); } }

        public override string ToString()
        {
            return Cecil.FullName;
        }
    }

    internal class NamedType : TypeBase, INamedTypeDefinition, INamedTypeReference, ITokenResolver
    {
        public NamedType(Model model, TypeDefinition definition) : base(model, definition)
        {
            Def = definition;
        }

        public TypeDefinition Def { get; private set; }

        INamedTypeDefinition INamedTypeReference.ResolvedType { get { return this; } }

        public override void Dispatch(IMetadataVisitor visitor)
        {
            visitor.Visit((INamedTypeDefinition)this);
        }

        /// <summary>Cecil repeats the enclosing types' parameters on a nested type; they are left out.</summary>
        public override IEnumerable<IGenericTypeParameter> GenericParameters
        {
            get
            {
                int outer = Def.DeclaringType == null ? 0 : Def.DeclaringType.GenericParameters.Count;
                return Def.GenericParameters.Skip(outer).Select(p => (IGenericTypeParameter)Model.Type(p));
            }
        }

        public override bool IsEnum { get { return Def.IsEnum; } }
        public override bool IsInterface { get { return Def.IsInterface; } }
        public override bool IsStruct { get { return Def.IsValueType; } }

        public override IEnumerable<ITypeDefinitionMember> Members
        {
            get
            {
                return Def.Methods.Select(m => (ITypeDefinitionMember)Model.Method(m))
                    .Concat(Def.Fields.Select(f => (ITypeDefinitionMember)Model.Field(f)))
                    .Concat(Def.Properties.Select(Model.Property))
                    .Concat(Def.Events.Select(Model.Event));
            }
        }

        public IEnumerable<ITypeReference> BaseClasses
        {
            get { return Def.BaseType == null ? Enumerable.Empty<ITypeReference>() : new[] { Model.Type(Def.BaseType) }; }
        }

        public IEnumerable<ITypeReference> Interfaces
        {
            get { return Def.Interfaces.Select(i => Model.Type(i.InterfaceType)); }
        }

        public object GetObjectForToken(uint token)
        {
            return Model.Definition(Def.Module.LookupToken((int)token));
        }
    }

    internal sealed class NestedType : NamedType, INestedTypeDefinition
    {
        public NestedType(Model model, TypeDefinition definition) : base(model, definition)
        {
        }

        public ITypeDefinition ContainingTypeDefinition
        {
            get { return (ITypeDefinition)Model.Type(Def.DeclaringType); }
        }
    }

    /// <summary>A reference to a named type of another module.</summary>
    internal sealed class NamedTypeReference : INamedTypeReference
    {
        private readonly Model _model;
        private readonly TypeReference _cecil;
        private INamedTypeDefinition _resolved;

        public NamedTypeReference(Model model, TypeReference cecil)
        {
            _model = model;
            _cecil = cecil;
        }

        public INamedTypeDefinition ResolvedType
        {
            get
            {
                if (_resolved == null)
                {
                    var definition = _cecil.Resolve();
                    _resolved = definition == null ? Dummy.TypeDefinition : (INamedTypeDefinition)_model.Type(definition);
                }
                return _resolved;
            }
        }

        ITypeDefinition ITypeReference.ResolvedType { get { return ResolvedType; } }

        public void Dispatch(IMetadataVisitor visitor)
        {
            visitor.Visit((INamedTypeReference)this);
        }

        public override string ToString()
        {
            return _cecil.FullName;
        }
    }

    /// <summary>
    /// Members, IsEnum, IsInterface and IsStruct keep TypeBase's empty and false answers here,
    /// while a CCI generic type instance takes them from its generic type, with the type arguments
    /// put in for the parameters.
    /// </summary>
    internal sealed class GenericInstance : TypeBase, IGenericTypeInstance
    {
        public GenericInstance(Model model, TypeReference cecil) : base(model, cecil)
        {
        }

        public INamedTypeReference GenericType
        {
            get { return (INamedTypeReference)Model.Type(((GenericInstanceType)Cecil).ElementType); }
        }

        public IEnumerable<ITypeReference> GenericArguments
        {
            get { return ((GenericInstanceType)Cecil).GenericArguments.Select(Model.Type); }
        }

        /// <summary>Resolves when its generic type does.</summary>
        public override ITypeDefinition ResolvedType
        {
            get { return GenericType.ResolvedType == Dummy.TypeDefinition ? Dummy.TypeDefinition : this; }
        }

        public override void Dispatch(IMetadataVisitor visitor)
        {
            visitor.Visit((IGenericTypeInstanceReference)this);
        }
    }

    internal abstract class GenericParameterBase : TypeBase, IGenericParameter
    {
        protected GenericParameterBase(Model model, GenericParameter cecil) : base(model, cecil)
        {
        }

        public IName Name { get { return new Name(Cecil.Name); } }

        public IEnumerable<ITypeReference> Constraints
        {
            get { return ((GenericParameter)Cecil).Constraints.Select(c => Model.Type(c.ConstraintType)); }
        }

        public override void Dispatch(IMetadataVisitor visitor)
        {
            visitor.Visit((IGenericParameter)this);
        }
    }

    internal sealed class TypeGenericParameter : GenericParameterBase, IGenericTypeParameter
    {
        public TypeGenericParameter(Model model, GenericParameter cecil) : base(model, cecil)
        {
        }
    }

    internal sealed class MethodGenericParameter : GenericParameterBase, IGenericMethodParameter
    {
        public MethodGenericParameter(Model model, GenericParameter cecil) : base(model, cecil)
        {
        }

        public ushort Index { get { return (ushort)((GenericParameter)Cecil).Position; } }
    }

    internal sealed class ArrayTypeReference : TypeBase, IArrayTypeReference
    {
        public ArrayTypeReference(Model model, TypeReference cecil) : base(model, cecil)
        {
        }

        public ITypeReference ElementType { get { return Model.Type(((TypeSpecification)Cecil).ElementType); } }

        public override void Dispatch(IMetadataVisitor visitor)
        {
            visitor.Visit((IArrayTypeReference)this);
        }
    }

    internal sealed class PointerTypeReference : TypeBase, IPointerTypeReference
    {
        public PointerTypeReference(Model model, TypeReference cecil) : base(model, cecil)
        {
        }

        public ITypeReference TargetType { get { return Model.Type(((TypeSpecification)Cecil).ElementType); } }

        public override void Dispatch(IMetadataVisitor visitor)
        {
            visitor.Visit((IPointerTypeReference)this);
        }
    }

    internal sealed class ManagedPointerTypeReference : TypeBase, IManagedPointerTypeReference
    {
        public ManagedPointerTypeReference(Model model, TypeReference cecil) : base(model, cecil)
        {
        }

        public ITypeReference TargetType { get { return Model.Type(((TypeSpecification)Cecil).ElementType); } }

        public override void Dispatch(IMetadataVisitor visitor)
        {
            visitor.Visit((IManagedPointerTypeReference)this);
        }
    }

    /// <summary>A type with modreq/modopt modifiers; Cecil nests one modifier per level.</summary>
    internal sealed class ModifiedTypeReference : TypeBase, IModifiedTypeReference, ICustomModifier
    {
        public ModifiedTypeReference(Model model, TypeReference cecil) : base(model, cecil)
        {
        }

        public ITypeReference UnmodifiedType
        {
            get
            {
                var type = Cecil;
                while (type is IModifierType)
                    type = ((TypeSpecification)type).ElementType;
                return Model.Type(type);
            }
        }

        public IEnumerable<ICustomModifier> CustomModifiers
        {
            get
            {
                for (var type = Cecil; type is IModifierType; type = ((TypeSpecification)type).ElementType)
                    yield return (ICustomModifier)Model.Type(type);
            }
        }

        public ITypeReference Modifier { get { return Model.Type(((IModifierType)Cecil).ModifierType); } }

        public override void Dispatch(IMetadataVisitor visitor)
        {
            visitor.Visit((IModifiedTypeReference)this);
        }
    }
}
