/*
 * Builds DependencyPart records that say which type, or which method, field, property or event of
 * a type, is being depended on, working from Microsoft.Cci metadata. Each Create overload first
 * maps generic instances and specialized members back to their unspecialized definitions, then
 * fills in the assembly, type name, kind, generic parameters, source location and metadata token
 * through the core type overload. Member overloads attach an Item describing the member on top of
 * the type part. Method signatures encode type parameters as "!index" and method parameters as
 * "!!index", so the type part's GenericTypeParameters must exist before a method's signature is
 * formatted. CreateRecursive uses a private metadata visitor to break a composite type into its
 * main type and the types used inside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DependDB.Analyzer.Base;
using DependDB.Util;
using DependDB.Xml;
using DependDB.Xml.Enums;
using Microsoft.Cci;

namespace DependDB.Analyzer.Helpers
{
  public static class DependencyPartHelpers
  {
    /// <summary>
    /// The key is the part for the first named type the collector reaches, and the values are parts
    /// for every other named type found inside it, such as generic arguments, array element types
    /// or pointer targets. The values come from a deferred Select, so Create runs each time the
    /// grouping is enumerated. Parts built here carry SourceLocation.Dummy. When no named type is
    /// found, the result is an empty grouping with a null key.
    /// </summary>
    public static IGrouping<DependencyPart, DependencyPart> CreateRecursive (IAssemblyManager assemblyManager, ITypeDefinition typeDefinition)
    {
      ArgumentUtility.CheckNotNull ("assemblyManager", assemblyManager);
      ArgumentUtility.CheckNotNull ("typeDefinition", typeDefinition);

      var collector = new GenericTypeDefinitionsCollector (typeDefinition);

      if (collector.MainTypeDefinition == null)
        return new Grouping<DependencyPart, DependencyPart> (null, Enumerable.Empty<DependencyPart>());

      return new Grouping<DependencyPart, DependencyPart> (
          Create (assemblyManager, collector.MainTypeDefinition, SourceLocation.Dummy),
          collector.GenericParameterTypeDefinitions.Select (
              collectedTypeDefinition => Create (assemblyManager, collectedTypeDefinition, SourceLocation.Dummy)));
    }

    public static DependencyPart Create (IAssemblyManager assemblyManager, ITypeDefinition typeDefinition, SourceLocation sourceSourceLocation)
    {
      ArgumentUtility.CheckNotNull ("assemblyManager", assemblyManager);
      ArgumentUtility.CheckNotNull ("typeDefinition", typeDefinition);
      ArgumentUtility.CheckNotNull ("sourceSourceLocation", sourceSourceLocation);

      // An unresolved type arrives as the shared Dummy.TypeDefinition instance, and there is
      // nothing to describe, so it is rejected before any lookup.
      if (typeDefinition == Dummy.TypeDefinition)
        throw new ArgumentException ("The given type definition could not be resolved.", "typeDefinition");
      typeDefinition = GetGenericUnspecializedTypeDefinition (typeDefinition);

      // An id of zero or less gets no assembly name, so the indexer is only used for positive ids.
      var assemblyRef = assemblyManager.GetAssemblyId (typeDefinition);
      return new DependencyPart
             {
                 assemblyRef = assemblyRef,
                 assemblyName = assemblyRef > 0 ? assemblyManager[assemblyRef].name : null,
                 fullyQualifiedTypeName = GetTypeName (typeDefinition),
                 GenericTypeParameters = GetGenericTypeParameters (typeDefinition),
                 sourceFile = sourceSourceLocation.File,
                 sourceLine = sourceSourceLocation.Line,
                 sourceLineSpecified = sourceSourceLocation.Line > 0,
                 typeType = GetTypeType (typeDefinition),
                 metadataToken = GetMetadataToken (typeDefinition)
             };
    }

    /// <summary>
    /// The innermost context wins: method, then field, event, property and type, and the module
    /// last. The module branch ignores sourceLocation and uses the dummy location.
    /// NotSupportedException is thrown when args names no container.
    /// </summary>
    public static DependencyPart Create (MetadataEventArgs args, SourceLocation sourceLocation)
    {
      ArgumentUtility.CheckNotNull ("args", args);
      ArgumentUtility.CheckNotNull ("SourceLocation", sourceLocation);
      
      if (args.ContainingMethod != null)
        return Create (args.AssemblyManager, args.ContainingMethod, sourceLocation);

      if (args.ContainingField != null)
        return Create (args.AssemblyManager, args.ContainingField, sourceLocation);

      if (args.ContainingEvent != null)
        return Create (args.AssemblyManager, args.ContainingEvent, sourceLocation);

      if (args.ContainingProperty != null)
        return Create (args.AssemblyManager, args.ContainingProperty, sourceLocation);

      if (args.ContainingType != null)
        return Create (args.AssemblyManager, args.ContainingType, sourceLocation);

      if (args.ContainingModule != null)
        return CreateModuleDependency (args.AssemblyManager, args.ContainingModule);

      throw new NotSupportedException();
    }

    /// <summary>
    /// Checks the containers in the same order as the overload above, but works out the source
    /// location from the member that was found. That overload then runs the same checks again.
    /// </summary>
    public static DependencyPart Create (MetadataEventArgs args)
    {
      ArgumentUtility.CheckNotNull ("args", args);

      if (args.ContainingMethod != null)
        return Create (args, SourceLocationHelpers.GetSourceLocation(args, args.ContainingMethod));

      if (args.ContainingField != null)
        return Create (args, SourceLocationHelpers.GetSourceLocation(args, args.ContainingField));

      if (args.ContainingEvent != null)
        return Create (args, SourceLocationHelpers.GetSourceLocation(args, args.ContainingEvent));

      if (args.ContainingProperty != null)
        return Create (args, SourceLocationHelpers.GetSourceLocation(args, args.ContainingProperty));

      if (args.ContainingType != null)
        return Create (args, SourceLocationHelpers.GetSourceLocation(args, args.ContainingType));

      if (args.ContainingModule != null)
        return CreateModuleDependency (args.AssemblyManager, args.ContainingModule);

      throw new NotSupportedException();
    }

    public static DependencyPart Create (IAssemblyManager assemblyManager, IMethodDefinition method, SourceLocation sourceSourceLocation)
    {
      ArgumentUtility.CheckNotNull ("assemblyManager", assemblyManager);
      ArgumentUtility.CheckNotNull ("method", method);

      // The owning type is unspecialized here, and Create unspecializes it again, which changes
      // nothing. A method on List<int> is therefore recorded against the generic List definition.
      var typeDefinition = GetGenericUnspecializedTypeDefinition (method.ContainingTypeDefinition);
      method = GetGenericUnspecializedMethodDefinition (method);

      var dependencyPart = Create(assemblyManager, typeDefinition, sourceSourceLocation);
      // The type part's generic parameter list is passed on so that GetParameterType can turn a
      // reference to a type parameter into its index.
      dependencyPart.Item = CreateMethodDependency(method, dependencyPart.GenericTypeParameters);
      return dependencyPart;
    }

    private static Method CreateMethodDependency (IMethodDefinition methodDefinition, IEnumerable<GenericParameter> genericTypeParameters)
    {
      var method = new Method
          {
              GenericParameters = GetGenericMethodParameters (methodDefinition),
              isSpecialName = methodDefinition.IsSpecialName,
              isStatic = methodDefinition.IsStatic,
              name = methodDefinition.Name.Value,
              Parameters = GetParameters (methodDefinition, genericTypeParameters),
              type = GetParameterType (methodDefinition.Type, genericTypeParameters),
              metadataToken = GetMetadataToken (methodDefinition)
          };
      return method;
    }

    /// <summary>
    /// With omitGenerics set, the TypeParameters flag is dropped and only the bare type name is
    /// returned. GetParameterType uses this when it builds generic instance names, so the arguments
    /// are not written twice.
    /// </summary>
    private static string GetTypeName (ITypeDefinition containingTypeDefinition, bool omitGenerics = false)
    {
      var formatingOptions = omitGenerics
           ? NameFormattingOptions.UseReflectionStyleForNestedTypeNames
           : NameFormattingOptions.TypeParameters | NameFormattingOptions.UseReflectionStyleForNestedTypeNames;
      return TypeHelper.GetTypeName (containingTypeDefinition, formatingOptions);
    }

    public static DependencyPart Create (IAssemblyManager assemblyManager, IPropertyDefinition property, SourceLocation sourceLocation)
    {
      ArgumentUtility.CheckNotNull ("assemblyManager", assemblyManager);
      ArgumentUtility.CheckNotNull ("property", property);

      var typeDefinition = GetGenericUnspecializedTypeDefinition (property.ContainingTypeDefinition);
      property = GetUnspecializedPropertyDefinition (property);

      var dependencyPart = Create(assemblyManager, typeDefinition, sourceLocation);
      dependencyPart.Item = CreatePropertyDependency(property);
      return dependencyPart;
    }

    private static Property CreatePropertyDependency (IPropertyDefinition property)
    {
      return new Property
          {
              name = property.Name.Value,
              type = GetTypeName (property.Type.ResolvedType),
              isStatic = property.IsStatic,
              isSpecialName = property.IsSpecialName,
              metadataToken = GetMetadataToken(property)
          };
    }

    /// <summary>
    /// The cast throws InvalidCastException for any object that does not implement
    /// IMetadataObjectWithToken. The unsigned token is converted to int.
    /// </summary>
    private static int GetMetadataToken (object element)
    {
      return (int) ((IMetadataObjectWithToken) element).TokenValue;
    }

    public static DependencyPart Create (IAssemblyManager assemblyManager, IFieldDefinition field, SourceLocation sourceLocation)
    {
      ArgumentUtility.CheckNotNull ("assemblyManager", assemblyManager);
      ArgumentUtility.CheckNotNull ("field", field);

      var typeDefinition = GetGenericUnspecializedTypeDefinition (field.ContainingTypeDefinition);
      field = GetUnspecializedFieldDefinition (field);

      var dependencyPart = Create(assemblyManager, typeDefinition, sourceLocation);
      dependencyPart.Item = CreateFieldDependency(field);
      return dependencyPart;
    }

    /// <summary>
    /// Built the same way as the property item, so a field of type T is stored as the name of the
    /// resolved type.
    /// </summary>
    private static Field CreateFieldDependency (IFieldDefinition field)
    {
      return new Field
          {
              name = field.Name.Value,
              type = GetTypeName (field.Type.ResolvedType),
              isStatic = field.IsStatic,
              isSpecialName = field.IsSpecialName,
              metadataToken = GetMetadataToken(field)
          };
    }

    public static DependencyPart Create (IAssemblyManager assemblyManager, IEventDefinition ev, SourceLocation sourceLocation)
    {
      ArgumentUtility.CheckNotNull ("assemblyManager", assemblyManager);
      ArgumentUtility.CheckNotNull ("ev", ev);

      var typeDefinition = GetGenericUnspecializedTypeDefinition (ev.ContainingTypeDefinition);
      ev = GetUnspecializedEventDefinition (ev);

      var dependencyPart = Create(assemblyManager, typeDefinition, sourceLocation);
      dependencyPart.Item = CreateEventDependency(ev);
      return dependencyPart;
    }

    /// <summary>
    /// Unlike the property and field items, no static flag is set on the event item.
    /// </summary>
    private static Event CreateEventDependency (IEventDefinition ev)
    {
      return new Event
          {
              name = ev.Name.Value,
              type = GetTypeName (ev.Type.ResolvedType),
              isSpecialName = ev.IsSpecialName,
              metadataToken = GetMetadataToken(ev),
          };
    }

    /// <summary>
    /// Describes a dependency on the assembly as a whole. The module is passed to GetAssemblyId as
    /// an IAssembly, and the part has an empty type name, no generic parameters and the dummy
    /// source location.
    /// </summary>
    public static DependencyPart CreateModuleDependency (IAssemblyManager assemblyManager, IModule module)
    {
      ArgumentUtility.CheckNotNull ("assemblyManager", assemblyManager);
      ArgumentUtility.CheckNotNull ("module", module);

      var assemblyRef = assemblyManager.GetAssemblyId (module as IAssembly);
      return new DependencyPart
             {
                 assemblyRef = assemblyRef,
                 assemblyName = assemblyRef > 0 ? assemblyManager[assemblyRef].name : null,
                 typeType = TypeTypeEnum.Assembly,
                 fullyQualifiedTypeName = "",
                 GenericTypeParameters = null,
                 sourceFile = SourceLocation.Dummy.File,
                 sourceLine = SourceLocation.Dummy.Line,
                 sourceLineSpecified = false,
                 metadataToken = GetMetadataToken(module)
             };
    }

    /// <summary>
    /// Indices are positions in a flat list: parameters of the containing types come first,
    /// outermost first, and then the type's own. For Outer&lt;T&gt;.Inner&lt;U&gt; this gives T=0
    /// and U=1. Returns null instead of an empty array when there are none.
    /// </summary>
    private static GenericParameter[] GetGenericTypeParameters (ITypeDefinition typeDefinition)
    {
      var list = new List<string>();

      AddContainingTypeParameters (list, typeDefinition);

      list.AddRange (
          typeDefinition.GenericParameters.Select (gp => gp.Name.Value));

      var parameters = list.Select ((name, index) => new GenericParameter {index = index, name = name}).ToArray();

      return parameters.Length > 0 ? parameters : null;
    }

    /// <summary>
    /// Recursion happens before appending, so an outer type's parameters come before those of the
    /// type nested directly inside it.
    /// </summary>
    private static void AddContainingTypeParameters (List<string> parameterNames, ITypeDefinition typeDefinition)
    {
      if (typeDefinition is INestedTypeDefinition)
      {
        var nested = typeDefinition as INestedTypeDefinition;
        AddContainingTypeParameters (parameterNames, nested.ContainingTypeDefinition);
        parameterNames.AddRange (
            nested.ContainingTypeDefinition.GenericParameters.Select (gp => gp.Name.Value));
      }
    }

    /// <summary>
    /// The checks are tested in this order, so if more than one flag is set the first one wins. A
    /// type with none of these flags is recorded as a class.
    /// </summary>
    private static TypeTypeEnum GetTypeType (ITypeDefinition typeDefinition)
    {
      if (typeDefinition.IsEnum)
        return TypeTypeEnum.Enum;
      if (typeDefinition.IsInterface)
        return TypeTypeEnum.Interface;
      if (typeDefinition.IsStruct)
        return TypeTypeEnum.Struct;
      return TypeTypeEnum.Class;
    }

    /// <summary>
    /// Indices follow the enumeration order of GenericParameters. Returns null when the method has
    /// no generic parameters, to match the other optional arrays.
    /// </summary>
    private static GenericParameter[] GetGenericMethodParameters (IMethodDefinition methodDefinition)
    {
      if (methodDefinition.GenericParameterCount == 0)
        return null;

      var genericParameters = new GenericParameter[methodDefinition.GenericParameterCount];
      var index = 0;

      foreach (var gp in methodDefinition.GenericParameters)
      {
        genericParameters[index] = new GenericParameter {index = index, name = gp.Name.Value};
        ++index;
      }

      return genericParameters;
    }

    private static Parameter[] GetParameters (IMethodDefinition methodDefinition, IEnumerable<GenericParameter> genericTypeParameters)
    {
      // A method with no parameters gets null, not an empty array.
      if (methodDefinition.ParameterCount == 0)
        return null;

      // The array is sized from ParameterCount and filled from Parameters, so the two are expected
      // to agree.
      var parameters = new Parameter[methodDefinition.ParameterCount];
      var index = 0;

      foreach (var parameter in methodDefinition.Parameters)
      {
        parameters[index++] = new Parameter{ name = parameter.Name.Value, type = GetParameterType(parameter.Type, genericTypeParameters)};
      }

      return parameters;
    }

    /// <summary>
    /// Two separate steps: a generic instance such as Dictionary&lt;string,int&gt; is replaced by
    /// its generic type, and then a nested type specialized inside an instance is replaced by its
    /// unspecialized version. If resolution ends at Dummy.TypeDefinition, InvalidOperationException
    /// is thrown.
    /// </summary>
    private static ITypeDefinition GetGenericUnspecializedTypeDefinition (ITypeDefinition typeDefinition)
    {
      var genericInstace = typeDefinition as IGenericTypeInstance;
      if (genericInstace != null)
        typeDefinition = genericInstace.GenericType.ResolvedType;

      var specizlizedTypeDefinition = typeDefinition as ISpecializedNestedTypeDefinition;
      if (specizlizedTypeDefinition != null)
        typeDefinition = specizlizedTypeDefinition.UnspecializedVersion;

      if (typeDefinition == Dummy.TypeDefinition)
        throw new InvalidOperationException ("For given type definition no generic unspecialized type definition could be found.");

      return typeDefinition;
    }

    /// <summary>
    /// Follows the same two steps as the type version: a generic method instance goes back to its
    /// generic method, and a method specialized through a generic containing type goes back to its
    /// declared definition.
    /// </summary>
    private static IMethodDefinition GetGenericUnspecializedMethodDefinition (IMethodDefinition methodDefinition)
    {
      var genericInstace = methodDefinition as IGenericMethodInstance;
      if (genericInstace != null)
        methodDefinition = genericInstace.GenericMethod.ResolvedMethod;

      var specizlizedMethodDefinition = methodDefinition as ISpecializedMethodDefinition;
      if (specizlizedMethodDefinition != null)
        methodDefinition = specizlizedMethodDefinition.UnspecializedVersion;

      return methodDefinition;
    }

    /// <summary>
    /// The property, field and event versions below only undo specialization through a generic
    /// containing type. These members have no generic instances of their own to undo.
    /// </summary>
    private static IPropertyDefinition GetUnspecializedPropertyDefinition (IPropertyDefinition propertyDefinition)
    {
      var specizlizedPropertyDefinition = propertyDefinition as ISpecializedPropertyDefinition;
      if (specizlizedPropertyDefinition != null)
        propertyDefinition = specizlizedPropertyDefinition.UnspecializedVersion;

      return propertyDefinition;
    }

    private static IFieldDefinition GetUnspecializedFieldDefinition (IFieldDefinition fieldDefinition)
    {
      var specizlizedFieldDefinition = fieldDefinition as ISpecializedFieldDefinition;
      if (specizlizedFieldDefinition != null)
        fieldDefinition = specizlizedFieldDefinition.UnspecializedVersion;

      return fieldDefinition;
    }

    private static IEventDefinition GetUnspecializedEventDefinition (IEventDefinition eventDefinition)
    {
      var specizlizedEventDefinition = eventDefinition as ISpecializedEventDefinition;
      if (specizlizedEventDefinition != null)
        eventDefinition = specizlizedEventDefinition.UnspecializedVersion;

      return eventDefinition;
    }

    /// <summary>
    /// Writes a type reference as a signature string. Generic instances are written recursively as
    /// Name&lt;arg1,arg2&gt;, method type parameters as "!!" plus their index, type parameters as
    /// "!" plus their index in genericTypeParameters, and all other types as their resolved type
    /// name.
    /// </summary>
    private static string GetParameterType (ITypeReference type, IEnumerable<GenericParameter> genericTypeParameters)
    {
      if (type is IGenericTypeInstanceReference)
      {
        var typeInstanceRef = type as IGenericTypeInstanceReference;
        var parameterName = GetTypeName (typeInstanceRef.GenericType.ResolvedType, true);

        var genericArguments = new StringBuilder();
        // Each argument is followed by a comma, and the Trim below removes the trailing one.
        // Dictionary<string,T> with T at index 0 gives the element type names joined as
        // "System.String,!0".
        foreach (var arg in typeInstanceRef.GenericArguments)
          genericArguments.Append (GetParameterType(arg, genericTypeParameters) + ",");

        return string.Format ("{0}<{1}>", parameterName, genericArguments.ToString ().Trim (new[] {','}));
      }

      if (type is IGenericMethodParameter)
        return "!!" + ((IGenericMethodParameter) type).Index;

      if (type is IGenericTypeParameter)
      {
        // Looks the parameter up by name instead of by its own index, because indices in
        // genericTypeParameters cover the parameters of containing types too. Single needs exactly
        // one parameter with this name, and throws InvalidOperationException otherwise.
        var name = ((IGenericTypeParameter) type).Name.Value;
        return "!" + (
            from p in genericTypeParameters
            where p.name == name
            select p.index).Single();
      }

      return GetTypeName (type.ResolvedType);
    }

    /// <summary>
    /// Walks a type and records named type definitions. The first one reached becomes
    /// MainTypeDefinition, and any later ones go into a set, so duplicates collapse and their order
    /// is not fixed. The walk runs in the constructor, so the results can be read as soon as the
    /// object exists.
    /// </summary>
    private class GenericTypeDefinitionsCollector : MetadataVisitor
    {
      private readonly ITypeDefinition _startType;

      private readonly HashSet<INamedTypeDefinition> _genericParameterTypeDefinitions = new HashSet<INamedTypeDefinition>();

      public GenericTypeDefinitionsCollector (ITypeDefinition startType)
      {
        _startType = startType;
        // Dispatch is called from the constructor. _startType is assigned before the call, and the
        // set is already set up by its initializer, so both are ready when Add runs.
        _startType.Dispatch (this);
      }

      /// <summary>
      /// MainTypeDefinition being null marks the first call, so whichever named type is visited
      /// first becomes the main one and is never added to the set.
      /// </summary>
      private void Add (INamedTypeDefinition typeDefinition)
      {
        if (MainTypeDefinition == null)
        {
          MainTypeDefinition = typeDefinition;
          return;
        }
        _genericParameterTypeDefinitions.Add (typeDefinition);
      }

      public INamedTypeDefinition MainTypeDefinition { get; private set; }

      public IEnumerable<INamedTypeDefinition> GenericParameterTypeDefinitions { get { return _genericParameterTypeDefinitions; } }

      public override void Visit (IAliasForType aliasForType)
      {
        var aliasedType = aliasForType.AliasedType;
        aliasedType.Dispatch (this);
        base.Visit (aliasForType);
      }

      public override void Visit (IArrayTypeReference arrayTypeReference)
      {
        var elementType = arrayTypeReference.ElementType;
        elementType.Dispatch (this);
        base.Visit (arrayTypeReference);
      }

      /// <summary>
      /// The generic type is dispatched before its arguments, so for List&lt;Foo&gt; the List
      /// definition becomes the main type and Foo becomes a collected value.
      /// </summary>
      public override void Visit (IGenericTypeInstanceReference genericTypeInstanceReference)
      {
        var type = genericTypeInstanceReference.GenericType;
        type.Dispatch (this);
        foreach(var param in genericTypeInstanceReference.GenericArguments)
          param.Dispatch (this);
        base.Visit (genericTypeInstanceReference);
      }

      public override void Visit (IManagedPointerTypeReference managedPointerTypeReference)
      {
        var type = managedPointerTypeReference.TargetType;
        type.Dispatch (this);
        base.Visit (managedPointerTypeReference);
      }

      /// <summary>
      /// Custom modifier types are dispatched too, so types that only appear as modifiers also end
      /// up in the collected set.
      /// </summary>
      public override void Visit (IModifiedTypeReference modifiedTypeReference)
      {
        var type = modifiedTypeReference.UnmodifiedType;
        type.Dispatch (this);
        foreach (var custumModifierType in modifiedTypeReference.CustomModifiers.Select (cm => cm.Modifier))
          custumModifierType.Dispatch (this);
        base.Visit (modifiedTypeReference);
      }

      /// <summary>
      /// Generic parameters have no definition of their own, so they are skipped and never become
      /// the main type or a value.
      /// </summary>
      public override void Visit (IGenericParameter genericParameter)
      {
      }

      /// <summary>
      /// The type is added without visiting its members or base types, so the walk stops here.
      /// </summary>
      public override void Visit (INamedTypeDefinition namedTypeDefinition)
      {
        Add (namedTypeDefinition);
      }

      public override void Visit (IGenericParameterReference genericParameterReference)
      {
      }

      /// <summary>
      /// A reference is only added when Resolver.ResolveType reports success. Otherwise it is
      /// dropped without an error.
      /// </summary>
      public override void Visit (INamedTypeReference namedTypeReference)
      {
        INamedTypeDefinition resolvedtype;
        if (Resolver.ResolveType (namedTypeReference, out resolvedtype))
          Add (resolvedtype);
      }

      public override void Visit (IPointerTypeReference pointerTypeReference)
      {
        var type = pointerTypeReference.TargetType;
        type.Dispatch (this);
        base.Visit (pointerTypeReference);
      }
    }
    
    /// <summary>
    /// A minimal IGrouping that keeps the given sequence as it is. Enumerating the grouping
    /// enumerates that sequence again each time, which for CreateRecursive means the deferred
    /// Create calls run again.
    /// </summary>
    private class Grouping<TKey, TValues> : IGrouping<TKey, TValues>
    {
      private readonly TKey _key;
      private readonly IEnumerable<TValues> _values;

      public Grouping (TKey key, IEnumerable<TValues> values)
      {
        _key = key;
        _values = values;
      }

      public IEnumerator<TValues> GetEnumerator()
      {
        return _values.GetEnumerator();
      }

      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
      {
        return GetEnumerator();
      }

      public TKey Key { get { return _key; } }
    }
  }
}
