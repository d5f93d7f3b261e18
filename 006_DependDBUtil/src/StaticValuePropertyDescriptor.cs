/*
 * Describes a read-only property that returns one fixed value for any component; reset and set
 * calls do nothing.
 */
using System;
using System.ComponentModel;

namespace DependDB.Util {
	public class StaticValuePropertyDescriptor : PropertyDescriptor {
		private readonly object _value;

		public StaticValuePropertyDescriptor(string name, object value) : base(name, null) {
			_value = value;
		}

		public override bool CanResetValue(object component) {
			return false;
		}

		public override Type ComponentType {
			// Any object may be the component, because the value does not depend on it.
			get { return typeof(object); }
		}

		public override object GetValue(object component) {
			return _value;
		}

		public override bool IsReadOnly {
			get { return true; }
		}

		public override Type PropertyType {
			// Taken from the value's runtime type, so a null value makes this throw.
			get { return _value.GetType(); }
		}

		public override void ResetValue(object component) { }

		public override void SetValue(object component, object value) { }

		public override bool ShouldSerializeValue(object component) {
			return true;
		}
	}
}
