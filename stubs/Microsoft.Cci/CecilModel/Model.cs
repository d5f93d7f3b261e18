// Stand-in for the CCI metadata and code model (no registry serves it): hands out one wrapper per Mono.Cecil
// object for a host, so that the same definition is always the same CCI object.
using System;
using System.Collections.Generic;
using Microsoft.Cci.PeReader;
using Mono.Cecil;

namespace Microsoft.Cci.CecilModel
{
    internal sealed class Model
    {
        private readonly Dictionary<object, object> _wrappers = new Dictionary<object, object>();

        public Model(DefaultHost host)
        {
            Host = host;
        }

        public DefaultHost Host { get; private set; }

        private T Get<T>(object key, Func<T> create)
        {
            lock (_wrappers)
            {
                object wrapper;
                if (!_wrappers.TryGetValue(key, out wrapper))
                    _wrappers.Add(key, wrapper = create());
                return (T)wrapper;
            }
        }

        public CecilAssembly Assembly(AssemblyDefinition assembly, string location = null)
        {
            return Get(assembly, () => new CecilAssembly(this, assembly, location ?? assembly.MainModule.FileName ?? ""));
        }

        public ITypeReference Type(TypeReference type)
        {
            if (type == null)
                return null;
            // Cecil makes a new reference for each typeof in an attribute blob; one wrapper serves all references to a type.
            var key = type.GetType() == typeof(TypeReference) ? (object)(type.Scope.Name + "|" + type.FullName) : type;
            return Get(key, () =>
            {
                var definition = type as TypeDefinition;
                if (definition != null)
                    return definition.IsNested ? new NestedType(this, definition) : new NamedType(this, definition);
                if (type is GenericInstanceType)
                    return new GenericInstance(this, type);
                var parameter = type as GenericParameter;
                if (parameter != null)
                    return parameter.Type == GenericParameterType.Method
                        ? new MethodGenericParameter(this, parameter)
                        : (ITypeReference)new TypeGenericParameter(this, parameter);
                if (type is ArrayType)
                    return new ArrayTypeReference(this, type);
                if (type is PointerType)
                    return new PointerTypeReference(this, type);
                if (type is ByReferenceType)
                    return new ManagedPointerTypeReference(this, type);
                if (type is IModifierType)
                    return new ModifiedTypeReference(this, type);
                if (type is PinnedType || type is SentinelType)
                    return Type(((TypeSpecification)type).ElementType);
                return new NamedTypeReference(this, type);
            });
        }

        public IMethodReference Method(MethodReference method)
        {
            return Get(method, () =>
            {
                var definition = method as MethodDefinition;
                if (definition != null)
                    return new MethodDef(this, definition);
                return method is GenericInstanceMethod ? new GenericMethodInstanceReference(this, method) : new MethodRef(this, method);
            });
        }

        public IFieldReference Field(FieldReference field)
        {
            var definition = field as FieldDefinition;
            return Get(field, () => definition != null ? new FieldDef(this, definition) : (IFieldReference)new FieldRef(this, field));
        }

        public IPropertyDefinition Property(PropertyDefinition property)
        {
            return Get(property, () => new PropertyDef(this, property));
        }

        public IEventDefinition Event(EventDefinition ev)
        {
            return Get(ev, () => new EventDef(this, ev));
        }

        /// <summary>The wrapper of a type or member definition; null for anything else.</summary>
        public object Definition(object definition)
        {
            if (definition is TypeDefinition)
                return Type((TypeDefinition)definition);
            if (definition is MethodDefinition)
                return Method((MethodDefinition)definition);
            if (definition is FieldDefinition)
                return Field((FieldDefinition)definition);
            if (definition is PropertyDefinition)
                return Property((PropertyDefinition)definition);
            if (definition is EventDefinition)
                return Event((EventDefinition)definition);
            return null;
        }
    }

    /// <summary>
    /// Each Name here is a separate object that holds only its string, whereas CCI takes names from
    /// the host's name table, which hands out one object per distinct string, with unique keys for
    /// comparison.
    /// </summary>
    internal sealed class Name : IName
    {
        public Name(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }

        public override string ToString()
        {
            return Value;
        }
    }

    /// <summary>An IL offset in a method of a module; a PdbReader maps it to a sequence point.</summary>
    internal sealed class IlLocation : ILocation
    {
        public IlLocation(MethodDefinition method, int offset)
        {
            ModuleId = method.Module.Mvid;
            MethodToken = method.MetadataToken.ToUInt32();
            Offset = offset;
        }

        public Guid ModuleId { get; private set; }
        public uint MethodToken { get; private set; }
        public int Offset { get; private set; }
    }
}
