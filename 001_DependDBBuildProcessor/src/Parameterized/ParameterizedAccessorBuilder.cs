/*
 * Builds a ParameterizedAccessor for an object by scanning its component-model properties and
 * keeping those ParameterHelper marks as task parameters. Each kept property is wrapped in a
 * ParameterAccessor with its parameter name, type, optionality and converter. Parameter names must
 * be unique across the object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DependDB.BuildProcessor.Base;
using DependDB.BuildProcessor.Exceptions;
using DependDB.Util;

namespace DependDB.BuildProcessor.Parameterized
{
	public static class ParameterizedAccessorBuilder
	{
		private static IEnumerable<ParameterAccessor> GetPropertyAccessors(object parameterized)
		{
			var properties = TypeDescriptor.GetProperties(parameterized).Cast<PropertyDescriptor>().Where(ParameterHelper.IsTaskParameterProperty);
			var accessors = new Dictionary<string, ParameterAccessor>();
			string propertyName;
			Type propertyType;
			bool isOptional;
			IConverter converter;
			foreach (var property in properties)
			{
				propertyName = ParameterHelper.GetParameterName(property);
				// Checked before Add so that a name clash surfaces as
				// ParameterizedValidationException rather than as the dictionary's own
				// ArgumentException.
				if (accessors.ContainsKey(propertyName))
					throw new ParameterizedValidationException("The property name '" + propertyName + "' is not unique");
				propertyType = ParameterHelper.GetParameterType(property);
				isOptional = ParameterHelper.IsOptional(property);
				converter = ParameterHelper.GetConverter(property);
				accessors.Add(propertyName, new ParameterAccessor(propertyName, isOptional, property, converter, propertyType));
			}
			return accessors.Values;
		}

		/// <summary>
		/// Validation runs eagerly here, because GetPropertyAccessors fills a dictionary rather
		/// than yielding. A duplicate name throws before any accessor is returned.
		/// </summary>
		public static ParameterizedAccessor ValidateAndBuildAccessor(object parameterized)
		{
			return new ParameterizedAccessor(parameterized, GetPropertyAccessors(parameterized));
		}
	}
}
