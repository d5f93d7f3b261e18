/*
 * An observable collection of objects that tells data binding which properties its items have.
 * Both forms read the properties from the first item's runtime type. When the collection is empty,
 * the plain form returns null and the generic form uses the properties of T.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DependDB.Util {
	public class TypedObservableCollection : System.Collections.ObjectModel.ObservableCollection<object>, ITypedList {
		public TypedObservableCollection(IEnumerable<object> items) : base(items) {}

		public string GetListName(PropertyDescriptor[] listAccessors) {
			return string.Empty;
		}

		public virtual PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors) {
			// Only the first item is inspected, so items of other types are described by the first
			// item's properties.
			return !Items.Any() ? null : TypeDescriptor.GetProperties(Items.First());
		}
	}

	public sealed class TypedObservableCollection<T> : TypedObservableCollection {
		public TypedObservableCollection(IEnumerable<object> items) : base(items) {}

		public override PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors) {
			return !Items.Any() ? TypeDescriptor.GetProperties(typeof(T)) : TypeDescriptor.GetProperties(Items.First());
		}
	}
}
