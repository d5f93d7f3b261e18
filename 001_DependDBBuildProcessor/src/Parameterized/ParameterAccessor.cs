using System;
using System.ComponentModel;
using DependDB.Util;

namespace DependDB.BuildProcessor.Parameterized
{
	public class ParameterAccessor
	{
		public string PropertyName { get; private set; }
		public bool IsOptional { get; private set; }

		private readonly PropertyDescriptor _property;
		private readonly IConverter _converter;
		private readonly Type _targetType;

		public ParameterAccessor(string propertyName, bool isOptional, PropertyDescriptor property, IConverter converter, Type targetType)
		{
			PropertyName = propertyName;
			IsOptional = isOptional;
			_property = property;
			_converter = converter;
			_targetType = targetType;
		}

		public void SetValue(object target, object obj)
		{
			// A converter runs first, so the type change applies to its output rather than the raw
			// value.
			if (_converter != null)
				obj = _converter.Convert(obj);
			// Value types, and any value for a value type property, go through Convert.ChangeType
			// so, for example, a string "5" or a long can fill an int property; other reference
			// values are set as given.
			_property.SetValue(target, (obj.GetType().IsValueType || _targetType.IsValueType ? Convert.ChangeType(obj, _targetType) : obj));
		}
	}
}
