/*
 * Describes a read-only property whose value a delegate computes from the component, so code
 * reading properties through System.ComponentModel can show any function of that component.
 */
using System;
using System.ComponentModel;

namespace DependDB.Util
{
    public class DynamicPropertyDescriptor<TComponent, TProperty> : PropertyDescriptor
    {
        readonly string _displayName;
        readonly Func<TComponent, TProperty> _accessor;

        protected DynamicPropertyDescriptor(string name)
            : base(name, null)
        {
        }

        public DynamicPropertyDescriptor(string name, Func<TComponent, TProperty> accessor, string displayName = null)
            : this(name)
        {
            // The display name falls back to the property name when none is given.
            _displayName = displayName ?? name;
            _accessor = accessor;
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override object GetValue(object component)
        {
            // A non-null component of another type makes the cast throw InvalidCastException.
            return _accessor((TComponent)component);
        }

        public override void ResetValue(object component)
        {
        }

        /// <summary>
        /// Writes are ignored, consistent with IsReadOnly returning true.
        /// </summary>
        public override void SetValue(object component, object value)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }

        public override Type ComponentType { get { return typeof(TComponent); } }

        public override bool IsReadOnly { get { return true; } }

        public override Type PropertyType { get { return typeof(TProperty); } }

        public override string DisplayName { get { return _displayName; } }
    }
}
