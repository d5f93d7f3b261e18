/*
 * Applies a dictionary of named values to one object through a fixed set of parameter accessors.
 * Each accessor converts its value and writes one property, and accessors marked required must
 * find their name in the dictionary.
 */
using System.Collections.Generic;
using DependDB.BuildProcessor.Exceptions;

namespace DependDB.BuildProcessor.Parameterized
{
	public class ParameterizedAccessor
	{
		private readonly object _parameterized;
		private readonly IEnumerable<ParameterAccessor> _propertyAccessors;

		public ParameterizedAccessor(object parameterized, IEnumerable<ParameterAccessor> propertyAccessors)
		{
			_parameterized = parameterized;
			_propertyAccessors = propertyAccessors;
		}

		/// <summary>
		/// Accessors run in the order they were supplied. Dictionary entries with no matching
		/// accessor are ignored. A missing required name throws ParameterException, and any
		/// properties set before it stay set.
		/// </summary>
		public void SetParameters(IDictionary<string, object> values)
		{
			object value;
			foreach (var accessor in _propertyAccessors)
			{
				if (values.TryGetValue(accessor.PropertyName, out value))
					accessor.SetValue(_parameterized, value);
				else if (!accessor.IsOptional)
					throw new ParameterException(string.Format("For the required parameter '{0}' no value was given!", accessor.PropertyName), null);
			}
		}
	}
}
