using System;

namespace DependDB.Util.MethodSignatures
{
  /// <summary>
  /// Represents a signature which defines a generic path
  /// </summary>
  public abstract class Signature
  {
    /// <summary>
    /// Gets the Signature singleton for defining an invalid signature
    /// </summary>
    public static Signature Type
    {
      // The fallback returned when no other signature type matches. DummySignature keeps the
      // default pattern ".+".
      get { return s_type ?? (s_type = new DummySignature()); }
    }

    /// <summary>
    /// Gets the type of member defined by the signature
    /// </summary>
    public abstract MemberTypeEnum? MemberType { get; }

    /// <summary>
    /// Gets the regular expression defining a valid signature
    /// </summary>
    public string RegEx
    {
      get { return _regex; }
      protected set { _regex = value; }
    }

    /// <summary>
    /// The default pattern matches any string containing at least one character other than a
    /// newline.
    /// </summary>
    private string _regex = ".+";
    private static Signature s_type;

    /// <summary>
    /// To be implemented by custom signature types.
    /// </summary>
    protected Signature()
    {
    }
  }

  /// <summary>
  /// Represents a signature that is not valid
  /// </summary>
  public class DummySignature : Signature
  {
    /// <summary>
    /// Returns a null value since the signature is not valid
    /// </summary>
    public override MemberTypeEnum? MemberType
    {
      get { return null; }
    }
  }

  /// <summary>
  /// Provides methods to for checking a valid type name signature
  /// </summary>
  public class TypeSignature : Signature
  {
    private static TypeSignature s_type;

    /// <summary>
    /// Gets the singleton for the TypeSignature class
    /// </summary>
    public static Signature Type
    {
      // Each Type getter creates its instance lazily, without locking. IsValidSignature finds it
      // by reflection on a public static property named "Type", so subclasses must keep that name.
      get { return s_type ?? (s_type = new TypeSignature()); }
    }

    private TypeSignature()
    {
      // Needs at least two dot-separated parts with no inner whitespace. "System.String" matches;
      // "String" does not.
      RegEx = "^\\s*\\S+(?:\\.\\S+)+\\s*$";
    }

    /// <summary>
    /// Returns <see cref="MemberTypeEnum.None"/> since a type is not a valid member
    /// </summary>
    public override MemberTypeEnum? MemberType
    {
      get { return MemberTypeEnum.None; }
    }
  }

  /// <summary>
  /// Provides methods for checking a valid method signature
  /// </summary>
  public class MethodSignature : Signature
  {
    private static MethodSignature s_type;

    /// <summary>
    /// Gets the singleton for the MethodSignature class
    /// </summary>
    public static Signature Type
    {
      get { return s_type ?? (s_type = new MethodSignature()); }
    }

    private MethodSignature()
    {
      // "static System.Void DoWork(System.Int32, System.String)" gives qualifiers "static",
      // returnType "System.Void", name "DoWork" and paramList "(System.Int32, System.String)".
      // "()" is also a valid list. The list is matched at most once, as nested repeats of it
      // backtrack exponentially on a long argument without a closing parenthesis.
      RegEx = @"^\s*(?<qualifiers>(?:static)?)\s*(?<returnType>\S+)\s*(?<name>\S+)\s*(?<paramList>\(\s*(?:(?:[^\,\s]+)(?:\s*,\s*[^\,\s]+\s*)*)?\s*\))\s*$";
    }

    /// <summary>
    /// Returns <see cref="MemberTypeEnum.Method"/> since a method is the only valid member type for the method signature
    /// </summary>
    public override MemberTypeEnum? MemberType
    {
      get { return MemberTypeEnum.Method; }
    }
  }

  /// <summary>
  /// Provides methods to for checking a valid field signature
  /// </summary>
  public class FieldSignature : Signature
  {
    private static FieldSignature s_type;

    /// <summary>
    /// Gets the singleton for the FieldSignature class
    /// </summary>
    public static Signature Type
    {
      get { return s_type ?? (s_type = new FieldSignature()); }
    }

    private FieldSignature()
    {
      // An optional "static" and one name containing no dots or whitespace, such as "static
      // _count". A name like that can never also match the type pattern, which needs a dot.
      RegEx = "^\\s*(?<qualifiers>(?:static)?)\\s*(?<name>[^\\.\\s]+)\\s*$";
    }

    /// <summary>
    /// Returns <see cref="MemberTypeEnum.Field"/> since a field is the only valid member type for the field signature
    /// </summary>
    public override MemberTypeEnum? MemberType
    {
      get { return MemberTypeEnum.Field; }
    }
  }

  /// <summary>
  /// Provides methods to for checking a valid property signature
  /// </summary>
  public class PropertySignature : Signature
  {
    private static PropertySignature s_type;

    /// <summary>
    /// Gets the singleton for the PropertySignature class
    /// </summary>
    public static Signature Type
    {
      get { return s_type ?? (s_type = new PropertySignature()); }
    }

    /// <summary>
    /// To be implemented by custom signature types.
    /// </summary>
    protected PropertySignature()
    {
      // Accepts either "T get_Name()" or "R set_Name(T)". Both branches fill the same group names.
      // In the setter branch the return type goes uncaptured and propertyType comes from the
      // argument.
      RegEx = @"(^\s*(?<qualifiers>(?:static)?)\s*(?<propertyType>\S+)\s*(?<partType>get)_(?<name>\S+)\s*\(\s*\)\s*$|^\s*(?<qualifiers>(?:static)?)\s*(?:\S+)\s*(?<partType>set)_(?<name>\S+)\s*\(\s*(?<propertyType>\S+)\s*\)\s*$)";
    }

    /// <summary>
    /// Returns <see cref="MemberTypeEnum.Property"/> since a property is the only valid member type for the property signature
    /// </summary>
    public override MemberTypeEnum? MemberType
    {
      get { return MemberTypeEnum.Property; }
    }
  }

  /// <summary>
  /// Provides methods to for checking a valid property get signature
  /// </summary>
  public class PropertyGetSignature : PropertySignature
  {
    private static PropertyGetSignature s_type;

    /// <summary>
    /// Gets the singleton for the PropertyGetSignature class
    /// </summary>
    public new static Signature Type
    {
      // Hides PropertySignature.Type. The reflection lookup in IsValidSignature does not include
      // static members of base classes, so it finds this instance.
      get { return s_type ?? (s_type = new PropertyGetSignature()); }
    }

    private PropertyGetSignature()
    {
      // The getter may take arguments. "System.String get_Item(System.Int32)" gives name "Item"
      // and paramList "(System.Int32)". As in the method pattern, the list is matched at most once.
      RegEx = @"^\s*(?<qualifiers>(?:static)?)\s*(?<propertyType>\S+)\s*(?<partType>get)_(?<name>\S+)\s*(?<paramList>\(\s*(?:(?:[^\,\s]+)(?:\s*,\s*[^\,\s]+\s*)*)?\s*\))\s*$";
    }
  }

  /// <summary>
  /// Provides methods to for checking a valid property set signature
  /// </summary>
  public class PropertySetSignature : PropertySignature
  {
    private static PropertySetSignature s_type;

    /// <summary>
    /// Gets the singleton for the PropertySetSignature class
    /// </summary>
    public new static Signature Type
    {
      get { return s_type ?? (s_type = new PropertySetSignature()); }
    }

    private PropertySetSignature()
    {
      // Needs at least one argument, the last being propertyType, and paramList carries no
      // parentheses. "System.Void set_Item(System.Int32, System.String)" gives paramList
      // "System.Int32" and propertyType "System.String"; "System.Void set_Name(System.String)"
      // gives propertyType "System.String" and no paramList.
      RegEx = @"(^\s*(?<qualifiers>(?:static)?)\s*(?:\S+)\s*(?<partType>set)_(?<name>\S+)\s*\((?:(?<paramList>\s*(?:(?:[^\,\s]+)(?:\s*,\s*[^\,\s]+\s*)*?))\s*,)?\s*(?<propertyType>\S+))\s*\)\s*$";
    }
  }

  /// <summary>
  /// Provides methods to for checking a valid event signature
  /// </summary>
  public class EventSignature : Signature
  {
    private static EventSignature s_type;

    /// <summary>
    /// Gets the singleton for the EventSignature class
    /// </summary>
    public static Signature Type
    {
      get { return s_type ?? (s_type = new EventSignature()); }
    }

    /// <summary>
    /// To be implemented by custom signature types.
    /// </summary>
    protected EventSignature()
    {
      // Accepts an "add_" or "remove_" accessor with exactly one argument. "System.Void
      // add_Changed(System.EventHandler)" gives partType "add", name "Changed" and eventType
      // "System.EventHandler".
      RegEx = @"^\s*(?<qualifiers>(?:static)?)\s*(?:\S+)\s*(?<partType>add|remove)_(?<name>\S+)\s*\(\s*(?<eventType>\S+)\s*\)\s*$";
    }

    /// <summary>
    /// Returns <see cref="MemberTypeEnum.Event"/> since an event is the only valid member type for the event signature
    /// </summary>
    public override MemberTypeEnum? MemberType
    {
      get { return MemberTypeEnum.Event; }
    }
  }

  /// <summary>
  /// Provides methods to for checking a valid event add signature
  /// </summary>
  public class EventAddSignature : EventSignature
  {
    private static EventAddSignature s_type;

    /// <summary>
    /// Gets the singleton for the EventAddSignature class
    /// </summary>
    public new static Signature Type
    {
      get { return s_type ?? (s_type = new EventAddSignature()); }
    }

    private EventAddSignature()
    {
      // Same as the event pattern, but only for the add accessor.
      RegEx = @"^\s*(?<qualifiers>(?:static)?)\s*(?:\S+)\s*(?<partType>add)_(?<name>\S+)\s*\(\s*(?<eventType>\S+)\s*\)\s*$";
    }
  }

  /// <summary>
  /// Provides methods to for checking a valid event remove signature
  /// </summary>
  public class EventRemoveSignature : EventSignature
  {
    private static EventRemoveSignature s_type;

    /// <summary>
    /// Gets the singleton for the EventRemoveSignature class
    /// </summary>
    public new static Signature Type
    {
      get { return s_type ?? (s_type = new EventRemoveSignature()); }
    }

    private EventRemoveSignature()
    {
      // Same as the event pattern, but only for the remove accessor.
      RegEx = @"^\s*(?<qualifiers>(?:static)?)\s*(?:\S+)\s*(?<partType>remove)_(?<name>\S+)\s*\(\s*(?<eventType>\S+)\s*\)\s*$";
    }
  }
}
