/*
 * Lets an enum be tagged with a Type and lets callers read that Type back from the enum through
 * reflection.
 */
using System;
using System.Linq;

namespace DependDB.Util
{
  [AttributeUsage(AttributeTargets.Enum)]
  public class EnumDatabaseTypeAttribute : Attribute
  {
    public Type Type { get; private set; }

    public EnumDatabaseTypeAttribute(Type type)
    {
      Type = type;
    }

    public static EnumDatabaseTypeAttribute GetAttribute(Type type)
    {
      // Yields null when the given type carries no such attribute.
      return type.GetCustomAttributes(typeof (EnumDatabaseTypeAttribute), true).OfType<EnumDatabaseTypeAttribute>().SingleOrDefault();
    }
  }
}
