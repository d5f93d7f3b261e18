namespace DependDB.Analyzer.Base
{
   /// <summary>
   /// Defines the supported dependency types.
   /// </summary>
   public enum DependencyType
   {
      /// <summary>
      /// Values are stored and parsed back by name through Enum.Parse, so renaming a member breaks
      /// stored dependency types.
      /// </summary>
      Inheritance,
      Implementation,
      MemberOverride,
      MemberImplementation,
      Instantiation,
      GenericTypeInstantiation,
      GenericParameterConstraint,
      IsInst,
      AttributeUsage,
      LocalVariableDefinition,
      AttributeParameter,
      MethodParameter,
      MethodReturnType,
      Cast,
      MethodCall,
      StaticMethodCall,
      CatchException,
      PropertyDefinition,
      PropertyParameterDefinition,
      FieldDefinition,
      FieldAccess,
      StaticFieldAccess,
      EventDefinition,
      TypeOf,
      /// <summary>
      /// A type found inside the referenced type: a generic argument, an array element or a modifier.
      /// </summary>
      UsesIndirect
   }
}
