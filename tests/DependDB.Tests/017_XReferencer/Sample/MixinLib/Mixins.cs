/*
 * Two attributes link a class and a mixin from either side: Uses names the mixin and Extends names
 * the target. The mixin types and a library-side user sit beside them.
 */
using System;

namespace MixinLib
{
    /// <summary>
    /// AllowMultiple lets one class name several mixins or several targets.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class UsesAttribute : Attribute
    {
        public UsesAttribute(Type mixinType)
        {
            MixinType = mixinType;
        }

        public Type MixinType { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ExtendsAttribute : Attribute
    {
        public ExtendsAttribute(Type targetType)
        {
            TargetType = targetType;
        }

        public Type TargetType { get; private set; }
    }

    public interface IAudited
    {
    }

    public class AuditMixin : IAudited
    {
    }

    // Not a project assembly's type: its relation is dropped from the report.
    [Uses(typeof(AuditMixin))]
    public class LibraryTarget
    {
    }
}
