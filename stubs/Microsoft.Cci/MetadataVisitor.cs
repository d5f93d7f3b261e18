// Stand-in for the CCI metadata and code model (no registry serves it): the visitor DependDB's analyzer derives
// from and the traverser that walks an assembly over Mono.Cecil, calling the visitors in preorder and postorder.
using System.Collections.Generic;
using System.Linq;
using Microsoft.Cci.CecilModel;
using Mono.Cecil;

namespace Microsoft.Cci
{
    /// <summary>
    /// Walks one assembly wrapped over Mono.Cecil: the module, then each top-level type and its
    /// members, passing each object to the preorder visitor and each container afterwards to the
    /// postorder visitor. A visitor left null is replaced by one that does nothing.
    /// </summary>
    public interface IMetadataVisitor
    {
        void Visit(IAliasForType aliasForType);
        void Visit(IArrayTypeReference arrayTypeReference);
        void Visit(ICustomAttribute customAttribute);
        void Visit(IEventDefinition eventDefinition);
        void Visit(IFieldDefinition fieldDefinition);
        void Visit(IGenericMethodInstanceReference genericMethodInstanceReference);
        void Visit(IGenericParameter genericParameter);
        void Visit(IGenericParameterReference genericParameterReference);
        void Visit(IGenericTypeInstanceReference genericTypeInstanceReference);
        void Visit(ILocalDefinition localDefinition);
        void Visit(IManagedPointerTypeReference managedPointerTypeReference);
        void Visit(IMetadataTypeOf typeOf);
        void Visit(IMethodBody methodBody);
        void Visit(IMethodDefinition method);
        void Visit(IModifiedTypeReference modifiedTypeReference);
        void Visit(IModule module);
        void Visit(INamedTypeDefinition namedTypeDefinition);
        void Visit(INamedTypeReference namedTypeReference);
        void Visit(IOperation operation);
        void Visit(IOperationExceptionInformation operationExceptionInformation);
        void Visit(IParameterDefinition parameterDefinition);
        void Visit(IPointerTypeReference pointerTypeReference);
        void Visit(IPropertyDefinition propertyDefinition);
    }

    /// <summary>Does nothing on every visit; subclasses override what they need.</summary>
    public class MetadataVisitor : IMetadataVisitor
    {
        public virtual void Visit(IAliasForType aliasForType) { }
        public virtual void Visit(IArrayTypeReference arrayTypeReference) { }
        public virtual void Visit(ICustomAttribute customAttribute) { }
        public virtual void Visit(IEventDefinition eventDefinition) { }
        public virtual void Visit(IFieldDefinition fieldDefinition) { }
        public virtual void Visit(IGenericMethodInstanceReference genericMethodInstanceReference) { }
        public virtual void Visit(IGenericParameter genericParameter) { }
        public virtual void Visit(IGenericParameterReference genericParameterReference) { }
        public virtual void Visit(IGenericTypeInstanceReference genericTypeInstanceReference) { }
        public virtual void Visit(ILocalDefinition localDefinition) { }
        public virtual void Visit(IManagedPointerTypeReference managedPointerTypeReference) { }
        public virtual void Visit(IMetadataTypeOf typeOf) { }
        public virtual void Visit(IMethodBody methodBody) { }
        public virtual void Visit(IMethodDefinition method) { }
        public virtual void Visit(IModifiedTypeReference modifiedTypeReference) { }
        public virtual void Visit(IModule module) { }
        public virtual void Visit(INamedTypeDefinition namedTypeDefinition) { }
        public virtual void Visit(INamedTypeReference namedTypeReference) { }
        public virtual void Visit(IOperation operation) { }
        public virtual void Visit(IOperationExceptionInformation operationExceptionInformation) { }
        public virtual void Visit(IParameterDefinition parameterDefinition) { }
        public virtual void Visit(IPointerTypeReference pointerTypeReference) { }
        public virtual void Visit(IPropertyDefinition propertyDefinition) { }
    }

    /// <summary>
    /// Walks an assembly: the module, then every type with its nested types, generic parameters, fields,
    /// methods (parameters, and with TraverseIntoMethodBodies the body, locals, operations in IL order and
    /// exception handlers), properties and events. Custom attributes (with their System.Type arguments) are
    /// visited right after their owner. Containers get a postorder visit after their contents.
    /// </summary>
    public class MetadataTraverser
    {
        private static readonly IMetadataVisitor s_none = new MetadataVisitor();

        public IMetadataVisitor PreorderVisitor { get; set; }
        public IMetadataVisitor PostorderVisitor { get; set; }
        public bool TraverseIntoMethodBodies { get; set; }

        private IMetadataVisitor Pre { get { return PreorderVisitor ?? s_none; } }
        private IMetadataVisitor Post { get { return PostorderVisitor ?? s_none; } }

        public void Traverse(IAssembly assembly)
        {
            // Only assemblies from this stub's Cecil model are accepted; any other IAssembly
            // throws InvalidCastException here, unlike CCI, whose traverser works on any
            // IAssembly.
            var wrapper = (CecilAssembly)assembly;
            var model = wrapper.Model;
            // The assembly reaches visitors only through Visit(IModule), because this visitor
            // interface has no Visit(IAssembly) overload, unlike CCI's.
            Pre.Visit((IModule)assembly);
            Attributes(model, wrapper.Def.CustomAttributes.Concat(wrapper.Def.MainModule.CustomAttributes));
            foreach (var type in wrapper.Def.MainModule.Types)
                Traverse(model, type);
            Post.Visit((IModule)assembly);
        }

        private void Traverse(Model model, TypeDefinition type)
        {
            var wrapper = (INamedTypeDefinition)model.Type(type);
            Pre.Visit(wrapper);
            Attributes(model, type.CustomAttributes);
            GenericParameters(model, wrapper.GenericParameters);
            foreach (var nested in type.NestedTypes)
                Traverse(model, nested);
            foreach (var field in type.Fields)
            {
                var fieldWrapper = (IFieldDefinition)model.Field(field);
                Pre.Visit(fieldWrapper);
                Attributes(model, field.CustomAttributes);
                Post.Visit(fieldWrapper);
            }
            foreach (var method in type.Methods)
                Traverse(model, method);
            foreach (var property in type.Properties)
            {
                var propertyWrapper = model.Property(property);
                Pre.Visit(propertyWrapper);
                Attributes(model, property.CustomAttributes);
                Post.Visit(propertyWrapper);
            }
            foreach (var ev in type.Events)
            {
                var eventWrapper = model.Event(ev);
                Pre.Visit(eventWrapper);
                Attributes(model, ev.CustomAttributes);
                Post.Visit(eventWrapper);
            }
            Post.Visit(wrapper);
        }

        private void Traverse(Model model, MethodDefinition method)
        {
            var wrapper = (IMethodDefinition)model.Method(method);
            Pre.Visit(wrapper);
            Attributes(model, method.CustomAttributes.Concat(method.MethodReturnType.CustomAttributes)
                .Concat(method.Parameters.SelectMany(p => p.CustomAttributes)));
            GenericParameters(model, wrapper.GenericParameters);
            foreach (var parameter in wrapper.Parameters)
                Pre.Visit(parameter);
            if (TraverseIntoMethodBodies && method.HasBody)
            {
                var body = (CecilModel.MethodBody)wrapper.Body;
                Pre.Visit(body);
                foreach (var local in body.Locals)
                    Pre.Visit(local);
                foreach (var operation in body.Operations)
                    Pre.Visit(operation);
                foreach (var handler in body.ExceptionInformation)
                    Pre.Visit(handler);
            }
            Post.Visit(wrapper);
        }

        /// <summary>Only the owner's own parameters: a nested type's repeated ones are skipped.</summary>
        private void GenericParameters(Model model, IEnumerable<IGenericParameter> parameters)
        {
            foreach (var parameter in parameters)
            {
                Pre.Visit(parameter);
                Attributes(model, ((GenericParameter)((TypeBase)parameter).Cecil).CustomAttributes);
            }
        }

        private void Attributes(Model model, IEnumerable<Mono.Cecil.CustomAttribute> attributes)
        {
            foreach (var attribute in attributes)
            {
                Pre.Visit(new CustomAttributeWrapper(model, attribute));
                IEnumerable<CustomAttributeArgument> arguments;
                // When an attribute's arguments cannot be read, the attribute itself is still
                // visited, but none of its System.Type arguments get a visit.
                try
                {
                    arguments = attribute.ConstructorArguments.Concat(attribute.Properties.Concat(attribute.Fields).Select(a => a.Argument)).ToList();
                }
                catch (ResolutionException)
                {
                    // The argument blob names an enum of an assembly that cannot be found, so it cannot be read.
                    continue;
                }
                foreach (var type in arguments.SelectMany(TypeValues))
                    Pre.Visit(new MetadataTypeOf(model.Type(type)));
            }
        }

        private static IEnumerable<TypeReference> TypeValues(CustomAttributeArgument argument)
        {
            if (argument.Value is TypeReference)
                return new[] { (TypeReference)argument.Value };
            if (argument.Value is CustomAttributeArgument)
                return TypeValues((CustomAttributeArgument)argument.Value);
            if (argument.Value is CustomAttributeArgument[])
                return ((CustomAttributeArgument[])argument.Value).SelectMany(TypeValues);
            return Enumerable.Empty<TypeReference>();
        }
    }
}
