/*
 * Contract for the component that walks assembly metadata as a CCI visitor and reports each
 * visited item as a typed event. Each event carries a MetadataEventArgs describing where the item
 * sits. Detectors pick the events they need in their Subscribe method.
 */
namespace DependDB.Analyzer.Base
{
   using System;
   using Microsoft.Cci;

   public interface IAssemblyAnalyzer : IMetadataVisitor
   {
      MetadataTraverser Traverser { get; }

      /// <summary>
      /// The handler is meant to be paired with a predicate on IL operations, so a detector can
      /// register for just the instructions it cares about.
      /// </summary>
      void SubscribeToOperation(Func<IOperation, bool> filter, Action<IOperation, MetadataEventArgs> handler);

      event MetadataEventHandler<ICustomAttribute> CustomAttribute;

      event MetadataEventHandler<IEventDefinition> EventDefinition;

      event MetadataEventHandler<IFieldDefinition> FieldDefinition;

      event MetadataEventHandler<IGenericMethodInstanceReference> GenericMethodInstanceReference;

      event MetadataEventHandler<IGenericParameter> GenericParameter;

      event MetadataEventHandler<IGenericTypeInstanceReference> GenericTypeInstanceReference;

      event MetadataEventHandler<ILocalDefinition> LocalDefinition;

      event MetadataEventHandler<IMetadataTypeOf> MetadataTypeOf;

      event MetadataEventHandler<IMethodDefinition> MethodDefinition;

      event MetadataEventHandler<IModule> Module;

      event MetadataEventHandler<INamedTypeDefinition> NamedTypeDefinition;

      event MetadataEventHandler<IOperation> Operation;

      event MetadataEventHandler<IOperationExceptionInformation> OperationExceptionInformation;

      event MetadataEventHandler<IParameterDefinition> ParameterDefinition;

      event MetadataEventHandler<IPropertyDefinition> PropertyDefinition;
   }
}
