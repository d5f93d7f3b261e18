// Stand-in for the CCI metadata and code model (no registry serves it): the CCI member, body and assembly
// objects over Mono.Cecil.
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace Microsoft.Cci.CecilModel
{
    internal class MethodRef : IMethodReference
    {
        public MethodRef(Model model, MethodReference cecil)
        {
            Model = model;
            Cecil = cecil;
        }

        public Model Model { get; private set; }
        public MethodReference Cecil { get; private set; }

        public virtual IMethodDefinition ResolvedMethod
        {
            get
            {
                var definition = Cecil.Resolve();
                return definition == null ? Dummy.MethodDefinition : (IMethodDefinition)Model.Method(definition);
            }
        }

        public ITypeReference ContainingType { get { return Model.Type(Cecil.DeclaringType); } }

        public override string ToString()
        {
            return Cecil.FullName;
        }
    }

    /// <summary>
    /// This adds nothing to MethodRef, so neither the generic method nor its type arguments are
    /// exposed here, unlike CCI's IGenericMethodInstanceReference, which gives both as
    /// GenericMethod and GenericArguments.
    /// </summary>
    internal sealed class GenericMethodInstanceReference : MethodRef, IGenericMethodInstanceReference
    {
        public GenericMethodInstanceReference(Model model, MethodReference cecil) : base(model, cecil)
        {
        }
    }

    internal sealed class MethodDef : MethodRef, IMethodDefinition, IMetadataObjectWithToken
    {
        private MethodBody _body;

        public MethodDef(Model model, MethodDefinition definition) : base(model, definition)
        {
            Def = definition;
        }

        public MethodDefinition Def { get; private set; }

        public override IMethodDefinition ResolvedMethod { get { return this; } }
        public ITypeDefinition ContainingTypeDefinition { get { return (ITypeDefinition)Model.Type(Def.DeclaringType); } }
        public IName Name { get { return new Name(Def.Name); } }
        public bool IsSpecialName { get { return Def.IsSpecialName; } }
        public bool IsStatic { get { return Def.IsStatic; } }
        public bool IsConstructor { get { return Def.IsConstructor; } }
        public ITypeReference Type { get { return Model.Type(Def.ReturnType); } }
        public ushort GenericParameterCount { get { return (ushort)Def.GenericParameters.Count; } }

        public IEnumerable<IGenericMethodParameter> GenericParameters
        {
            get { return Def.GenericParameters.Select(p => (IGenericMethodParameter)Model.Type(p)); }
        }

        public ushort ParameterCount { get { return (ushort)Def.Parameters.Count; } }

        public IEnumerable<IParameterDefinition> Parameters
        {
            get { return Def.Parameters.Select(p => (IParameterDefinition)new Parameter(Model, p)); }
        }

        /// <summary>Null for a method without IL.</summary>
        public IMethodBody Body
        {
            // An abstract or extern method gets null here, while CCI returns Dummy.MethodBody for
            // such a method rather than null.
            get { return Def.HasBody ? (_body ?? (_body = new MethodBody(this))) : null; }
        }

        /// <summary>The start of the method's IL, which the symbol file maps to the method's first line.</summary>
        public IEnumerable<ILocation> Locations
        {
            get { return Def.HasBody ? new ILocation[] { new IlLocation(Def, 0) } : new ILocation[0]; }
        }

        public uint TokenValue { get { return Def.MetadataToken.ToUInt32(); } }
    }

    internal sealed class Parameter : IParameterDefinition
    {
        public Parameter(Model model, ParameterDefinition cecil)
        {
            Name = new Name(cecil.Name);
            Type = model.Type(cecil.ParameterType);
        }

        public IName Name { get; private set; }
        public ITypeReference Type { get; private set; }
    }

    internal sealed class MethodBody : IMethodBody
    {
        private static readonly Dictionary<Code, OperationCode> s_codes =
            Enum.GetValues(typeof(OperationCode)).Cast<OperationCode>().Where(c => c != OperationCode.Other)
                .ToDictionary(c => (Code)Enum.Parse(typeof(Code), c.ToString()));

        private readonly MethodDef _method;
        private List<IOperation> _operations;

        public MethodBody(MethodDef method)
        {
            _method = method;
        }

        public IMethodDefinition MethodDefinition { get { return _method; } }

        public IEnumerable<IOperation> Operations
        {
            get
            {
                return _operations ?? (_operations = _method.Def.Body.Instructions.Select(i =>
                {
                    OperationCode code;
                    // A Cecil opcode whose name has no matching OperationCode leaves code at
                    // default(OperationCode), unlike CCI, where every IL instruction carries its
                    // own specific OperationCode.
                    s_codes.TryGetValue(i.OpCode.Code, out code);
                    return (IOperation)new Operation(code, Operand(i.Operand), (uint)i.Offset, new IlLocation(_method.Def, i.Offset));
                }).ToList());
            }
        }

        public IEnumerable<ILocalDefinition> Locals
        {
            get { return _method.Def.Body.Variables.Select(v => (ILocalDefinition)new Local(_method, v)); }
        }

        public IEnumerable<IOperationExceptionInformation> ExceptionInformation
        {
            get { return _method.Def.Body.ExceptionHandlers.Select(h => (IOperationExceptionInformation)new ExceptionInformation(_method.Model, h)); }
        }

        /// <summary>
        /// Local-variable and parameter operands pass through as Cecil VariableDefinition and
        /// ParameterDefinition objects, whereas CCI gives ILocalDefinition and IParameterDefinition
        /// values for them.
        /// </summary>
        private object Operand(object operand)
        {
            if (operand is TypeReference)
                return _method.Model.Type((TypeReference)operand);
            if (operand is MethodReference)
                return _method.Model.Method((MethodReference)operand);
            if (operand is FieldReference)
                return _method.Model.Field((FieldReference)operand);
            if (operand is Instruction)
                return (uint)((Instruction)operand).Offset;
            if (operand is Instruction[])
                return ((Instruction[])operand).Select(i => (uint)i.Offset).ToArray();
            return operand;
        }
    }

    internal sealed class Operation : IOperation
    {
        public Operation(OperationCode code, object value, uint offset, ILocation location)
        {
            OperationCode = code;
            Value = value;
            Offset = offset;
            Location = location;
        }

        public OperationCode OperationCode { get; private set; }
        public object Value { get; private set; }
        public uint Offset { get; private set; }
        public ILocation Location { get; private set; }
    }

    internal sealed class Local : ILocalDefinition
    {
        private readonly MethodDef _method;
        private readonly VariableDefinition _variable;

        public Local(MethodDef method, VariableDefinition variable)
        {
            _method = method;
            _variable = variable;
        }

        public ITypeReference Type { get { return _method.Model.Type(_variable.VariableType); } }
        public IMethodDefinition MethodDefinition { get { return _method; } }

        /// <summary>The first instruction that stores to the local or takes its address, where it is declared.</summary>
        public IEnumerable<ILocation> Locations
        {
            get
            {
                var first = _method.Def.Body.Instructions.FirstOrDefault(i => LocalIndex(i) == _variable.Index);
                return first == null ? new ILocation[0] : new ILocation[] { new IlLocation(_method.Def, first.Offset) };
            }
        }

        private static int LocalIndex(Instruction instruction)
        {
            switch (instruction.OpCode.Code)
            {
                case Code.Stloc_0: return 0;
                case Code.Stloc_1: return 1;
                case Code.Stloc_2: return 2;
                case Code.Stloc_3: return 3;
                case Code.Stloc:
                case Code.Stloc_S:
                case Code.Ldloca:
                case Code.Ldloca_S:
                    return ((VariableDefinition)instruction.Operand).Index;
                default:
                    return -1;
            }
        }
    }

    internal sealed class ExceptionInformation : IOperationExceptionInformation
    {
        public ExceptionInformation(Model model, ExceptionHandler handler)
        {
            HandlerKind = handler.HandlerType == ExceptionHandlerType.Catch ? HandlerKind.Catch
                : handler.HandlerType == ExceptionHandlerType.Filter ? HandlerKind.Filter
                : handler.HandlerType == ExceptionHandlerType.Finally ? HandlerKind.Finally : HandlerKind.Fault;
            HandlerStartOffset = (uint)handler.HandlerStart.Offset;
            ExceptionType = model.Type(handler.CatchType);
        }

        public HandlerKind HandlerKind { get; private set; }
        public uint HandlerStartOffset { get; private set; }
        public ITypeReference ExceptionType { get; private set; }
    }

    internal sealed class FieldRef : IFieldReference
    {
        private readonly Model _model;
        private readonly FieldReference _cecil;

        public FieldRef(Model model, FieldReference cecil)
        {
            _model = model;
            _cecil = cecil;
        }

        public IFieldDefinition ResolvedField
        {
            get
            {
                var definition = _cecil.Resolve();
                return definition == null ? Dummy.Field : (IFieldDefinition)_model.Field(definition);
            }
        }

        public override string ToString()
        {
            return _cecil.FullName;
        }
    }

    internal sealed class FieldDef : IFieldDefinition, IMetadataObjectWithToken
    {
        private readonly Model _model;
        private readonly FieldDefinition _def;

        public FieldDef(Model model, FieldDefinition definition)
        {
            _model = model;
            _def = definition;
        }

        public IFieldDefinition ResolvedField { get { return this; } }
        public ITypeDefinition ContainingTypeDefinition { get { return (ITypeDefinition)_model.Type(_def.DeclaringType); } }
        public IName Name { get { return new Name(_def.Name); } }
        public ITypeReference Type { get { return _model.Type(_def.FieldType); } }
        public bool IsStatic { get { return _def.IsStatic; } }
        public bool IsSpecialName { get { return _def.IsSpecialName; } }
        public TypeMemberVisibility Visibility { get { return (TypeMemberVisibility)(int)(_def.Attributes & FieldAttributes.FieldAccessMask); } }

        /// <summary>A field has no IL, so no place in the symbol file.</summary>
        public IEnumerable<ILocation> Locations { get { return new ILocation[0]; } }
        public uint TokenValue { get { return _def.MetadataToken.ToUInt32(); } }
    }

    internal sealed class PropertyDef : IPropertyDefinition, IMetadataObjectWithToken
    {
        private readonly Model _model;
        private readonly PropertyDefinition _def;

        public PropertyDef(Model model, PropertyDefinition definition)
        {
            _model = model;
            _def = definition;
        }

        public ITypeDefinition ContainingTypeDefinition { get { return (ITypeDefinition)_model.Type(_def.DeclaringType); } }
        public IName Name { get { return new Name(_def.Name); } }
        public ITypeReference Type { get { return _model.Type(_def.PropertyType); } }
        public bool IsStatic { get { return !_def.HasThis; } }
        public bool IsSpecialName { get { return _def.IsSpecialName; } }
        public IEnumerable<IParameterDefinition> Parameters { get { return _def.Parameters.Select(p => (IParameterDefinition)new Parameter(_model, p)); } }

        /// <summary>Where its accessors start.</summary>
        public IEnumerable<ILocation> Locations
        {
            get { return new[] { _def.GetMethod, _def.SetMethod }.Where(m => m != null).SelectMany(m => ((MethodDef)_model.Method(m)).Locations); }
        }

        public uint TokenValue { get { return _def.MetadataToken.ToUInt32(); } }
    }

    internal sealed class EventDef : IEventDefinition, IMetadataObjectWithToken
    {
        private readonly Model _model;
        private readonly EventDefinition _def;

        public EventDef(Model model, EventDefinition definition)
        {
            _model = model;
            _def = definition;
        }

        public ITypeDefinition ContainingTypeDefinition { get { return (ITypeDefinition)_model.Type(_def.DeclaringType); } }
        public IName Name { get { return new Name(_def.Name); } }
        public ITypeReference Type { get { return _model.Type(_def.EventType); } }
        public bool IsSpecialName { get { return _def.IsSpecialName; } }

        /// <summary>Where its accessors start.</summary>
        public IEnumerable<ILocation> Locations
        {
            get { return new[] { _def.AddMethod, _def.RemoveMethod }.Where(m => m != null).SelectMany(m => ((MethodDef)_model.Method(m)).Locations); }
        }

        public uint TokenValue { get { return _def.MetadataToken.ToUInt32(); } }
    }

    internal sealed class CustomAttributeWrapper : ICustomAttribute
    {
        /// <summary>
        /// Only the attribute type is read from the Cecil attribute, while CCI's ICustomAttribute
        /// also exposes the constructor and the positional and named arguments.
        /// </summary>
        public CustomAttributeWrapper(Model model, Mono.Cecil.CustomAttribute cecil)
        {
            Type = model.Type(cecil.AttributeType);
        }

        public ITypeReference Type { get; private set; }
    }

    internal sealed class MetadataTypeOf : IMetadataTypeOf
    {
        public MetadataTypeOf(ITypeReference typeToGet)
        {
            TypeToGet = typeToGet;
        }

        public ITypeReference TypeToGet { get; private set; }
        public IEnumerable<ILocation> Locations { get { return new ILocation[0]; } }
    }

    internal sealed class CecilAssembly : IAssembly, IMetadataObjectWithToken
    {
        public CecilAssembly(Model model, AssemblyDefinition definition, string location)
        {
            Model = model;
            Def = definition;
            var name = definition.Name;
            AssemblyIdentity = new AssemblyIdentity(new Name(name.Name), name.Culture, name.Version, name.PublicKeyToken, location);
        }

        public Model Model { get; private set; }
        public AssemblyDefinition Def { get; private set; }
        public AssemblyIdentity AssemblyIdentity { get; private set; }
        public IName Name { get { return AssemblyIdentity.Name; } }
        public IEnumerable<byte> PublicKeyToken { get { return AssemblyIdentity.PublicKeyToken; } }
        public Version Version { get { return AssemblyIdentity.Version; } }
        public string Culture { get { return AssemblyIdentity.Culture; } }
        public string Location { get { return AssemblyIdentity.Location; } }
        public IAssembly ContainingAssembly { get { return this; } }
        public uint TokenValue { get { return 0x20000001; } }

        public IEnumerable<INamedTypeDefinition> GetAllTypes()
        {
            return Def.MainModule.GetTypes().Select(t => (INamedTypeDefinition)Model.Type(t));
        }
    }
}
