using System;
using System.Collections.Generic;
using System.IO;

using DependDB.Analyzer.Base;
using DependDB.Util;

using Microsoft.Cci;

using log4net;

namespace DependDB.Analyzer
{
  /// <summary>
  /// The main analysis engine which runs over all types in an assembly to find dependencies.
  /// </summary>
  public class AssemblyAnalyzer : MetadataVisitor, IAssemblyAnalyzer
  {
    private static readonly ILog s_log = LogManager.GetLogger(typeof(AssemblyAnalyzer));

    private readonly MetadataEventArgs _args;
    private readonly IAssembly _assembly;
    private readonly IAssemblyManager _assemblyManager;
    private readonly PdbReader _pdbReader;
    private readonly MetadataTraverser _traverser;
    public event MetadataEventHandler<ICustomAttribute> CustomAttribute;
    public event MetadataEventHandler<IEventDefinition> EventDefinition;
    public event MetadataEventHandler<IFieldDefinition> FieldDefinition;
    public event MetadataEventHandler<IGenericMethodInstanceReference> GenericMethodInstanceReference;
    public event MetadataEventHandler<IGenericParameter> GenericParameter;
    public event MetadataEventHandler<IGenericTypeInstanceReference> GenericTypeInstanceReference;
    public event MetadataEventHandler<ILocalDefinition> LocalDefinition;
    public event MetadataEventHandler<IMetadataTypeOf> MetadataTypeOf;
    public event MetadataEventHandler<IMethodDefinition> MethodDefinition;
    public event MetadataEventHandler<IModule> Module;
    public event MetadataEventHandler<INamedTypeDefinition> NamedTypeDefinition;
    public event MetadataEventHandler<IOperation> Operation;
    public event MetadataEventHandler<IOperationExceptionInformation> OperationExceptionInformation;
    public event MetadataEventHandler<IParameterDefinition> ParameterDefinition;
    public event MetadataEventHandler<IPropertyDefinition> PropertyDefinition;

    private readonly List<Tuple<Func<IOperation, bool>, Action<IOperation, MetadataEventArgs>>> _operationHandlers =
        new List<Tuple<Func<IOperation, bool>, Action<IOperation, MetadataEventArgs>>>();

    /// <param name="host">The host application this analyzer is running in</param>
    /// <param name="assembly">The assembly which will be analysed</param>
    /// <param name="assemblyManager">The assembly manager which is responsible for managing all of the assemblies and dependencies</param>
    public AssemblyAnalyzer(IMetadataHost host, IAssembly assembly, IAssemblyManager assemblyManager)
    {
      ArgumentUtility.CheckNotNull("host", host);
      ArgumentUtility.CheckNotNull("assembly", assembly);
      ArgumentUtility.CheckNotNull("assemblyManager", assemblyManager);

      _assembly = assembly;
      _assemblyManager = assemblyManager;

      // The symbol file is looked up beside the assembly with the same base name; when none exists
      // _pdbReader stays null and handlers receive a null reader in MetadataEventArgs.
      string pdbLocation = Path.ChangeExtension(_assembly.Location, "pdb");
      if (File.Exists(pdbLocation))
      {
        // The file stream opened here is handed to PdbReader, which closes it when Run disposes it.
        _pdbReader = new PdbReader(File.OpenRead(pdbLocation), host);
      }

      // One shared args instance carries the current context for the whole run; both visitors
      // mutate it, so handlers must read it during the call and not keep it for later.
      _args = new MetadataEventArgs(_assemblyManager, _pdbReader);
      _traverser = new MetadataTraverser
                     {
                       PreorderVisitor = this,
                       PostorderVisitor = new PostorderVisitor(_args),
                       TraverseIntoMethodBodies = true
                     };
    }

    /// <summary>
    /// Traverses the whole assembly synchronously; subscribe to events before calling, since
    /// earlier elements are not replayed. The symbol file is released afterwards, so Run is called
    /// once.
    /// </summary>
    public void Run()
    {
      _traverser.Traverse(_assembly);
      if (_pdbReader != null)
        _pdbReader.Dispose();
    }

    public MetadataTraverser Traverser
    {
      get { return _traverser; }
    }

    /// <summary>
    /// Registrations are kept for the analyzer's lifetime and there is no way to remove one; adding
    /// the same pair twice calls the handler twice per matching operation.
    /// </summary>
    public void SubscribeToOperation (Func<IOperation, bool> filter, Action<IOperation, MetadataEventArgs> handler)
    {
      _operationHandlers.Add (new Tuple<Func<IOperation, bool>, Action<IOperation, MetadataEventArgs>> (filter, handler));
    }

    #region Visit

    public override void Visit (ICustomAttribute customAttribute)
    {
      if (CustomAttribute != null)
        CustomAttribute (customAttribute, _args);
    }

    public override void Visit (IEventDefinition eventDefinition)
    {
      if (EventDefinition != null)
        EventDefinition (eventDefinition, _args);

      // Handlers run before the context is updated, so a subscriber sees the event itself as the
      // definition and the enclosing element's context in _args; moving this line above the call
      // would make the event appear to contain itself.
      _args.ContainingEvent = eventDefinition;
    }

    public override void Visit (IFieldDefinition fieldDefinition)
    {
      if (FieldDefinition != null)
        FieldDefinition (fieldDefinition, _args);

      _args.ContainingField = fieldDefinition;
    }

    public override void Visit (IGenericMethodInstanceReference genericMethodInstanceReference)
    {
      if (GenericMethodInstanceReference != null)
        GenericMethodInstanceReference (genericMethodInstanceReference, _args);
    }

    public override void Visit (IGenericParameter genericParameter)
    {
      if (GenericParameter != null)
        GenericParameter (genericParameter, _args);
    }

    public override void Visit (IGenericTypeInstanceReference genericTypeInstanceReference)
    {
      if (GenericTypeInstanceReference != null)
        GenericTypeInstanceReference (genericTypeInstanceReference, _args);
    }

    public override void Visit (ILocalDefinition localDefinition)
    {
      if (LocalDefinition != null)
        LocalDefinition (localDefinition, _args);
    }

    public override void Visit (IMetadataTypeOf typeOf)
    {
      if (MetadataTypeOf != null)
        MetadataTypeOf (typeOf, _args);
    }

    public override void Visit (IMethodBody methodBody)
    {
      // now that we are inside of a method body
      // we need to update our analyser's state
      _args.ContainingMethod = methodBody.MethodDefinition;
    }

    public override void Visit (IMethodDefinition method)
    {
      if (MethodDefinition != null)
        MethodDefinition (method, _args);

      // Set after notifying, for the same reason as the event above; PostorderVisitor clears it
      // again once the method's subtree is finished.
      _args.ContainingMethod = method;
    }

    public override void Visit (IModule module)
    {
      if (Module != null)
        Module (module, _args);

      _args.ContainingModule = module;
    }

    public override void Visit (INamedTypeDefinition namedTypeDefinition)
    {
      ArgumentUtility.CheckNotNull("namedTypeDefinition", namedTypeDefinition);

      // ignore generic type and method parameters
      if (namedTypeDefinition is IGenericTypeParameter || namedTypeDefinition is IGenericMethodParameter)
        return;

      if (NamedTypeDefinition != null)
        NamedTypeDefinition (namedTypeDefinition, _args);

      // The stack is pushed in preorder and popped in PostorderVisitor; both must skip generic
      // type and method parameters identically or the push and pop would stop matching, leaving
      // outer types on the stack or popping an empty one.
      _args.ContainingTypes.Push (namedTypeDefinition);
    }

    public override void Visit (IOperation operation)
    {
      if (Operation != null)
        Operation (operation, _args);

      // Filtered handlers run after the plain Operation event, in the order they were subscribed;
      // every filter is evaluated for every operation, so filters should be cheap.
      foreach (Tuple<Func<IOperation, bool>, Action<IOperation, MetadataEventArgs>> operationHandler in _operationHandlers)
      {
        if (operationHandler.Item1 (operation))
          operationHandler.Item2 (operation, _args);
      }
    }

    public override void Visit (IOperationExceptionInformation operationExceptionInformation)
    {
      if (OperationExceptionInformation != null)
        OperationExceptionInformation (operationExceptionInformation, _args);
    }

    public override void Visit (IParameterDefinition parameterDefinition)
    {
      if (ParameterDefinition != null)
        ParameterDefinition (parameterDefinition, _args);
    }

    public override void Visit (IPropertyDefinition propertyDefinition)
    {
      if (PropertyDefinition != null)
        PropertyDefinition (propertyDefinition, _args);

      _args.ContainingProperty = propertyDefinition;
    }

    #endregion

    #region Nested type: PostorderVisitor

    /// <summary>
    /// Clears the context set by the preorder visitor when the traverser leaves an element; each
    /// override pairs with a preorder Visit that sets the same field.
    /// </summary>
    private class PostorderVisitor : MetadataVisitor
    {
      private readonly MetadataEventArgs _args;

      public PostorderVisitor(MetadataEventArgs args)
      {
        _args = args;
      }

      public override void Visit (IEventDefinition eventDefinition)
      {
        // now that we are leaving this event
        // we need to update our analyser's state
        _args.ContainingEvent = null;
      }

      public override void Visit (IFieldDefinition fieldDefinition)
      {
        // now that we are leaving this field
        // we need to update our analyser's state
        _args.ContainingField = null;
      }

      public override void Visit (IMethodDefinition method)
      {
        // now that we are leaving this method
        // we need to update our analyser's state
        _args.ContainingMethod = null;
      }

      public override void Visit (IModule module)
      {
        // now that we are leaving this module
        // we need to update our analyser's state
        _args.ContainingModule = null;
      }

      public override void Visit (INamedTypeDefinition namedTypeDefinition)
      {
        // ignore generic type and method parameters
        if (namedTypeDefinition is IGenericTypeParameter || namedTypeDefinition is IGenericMethodParameter)
          return;

        _args.ContainingTypes.Pop();
      }

      public override void Visit (IPropertyDefinition propertyDefinition)
      {
        // now that we are leaving this property
        // we need to update our analyser's state
        _args.ContainingProperty = null;
      }
    }
    
    #endregion
  }
}
