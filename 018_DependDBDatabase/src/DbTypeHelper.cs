using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace DependDB.Database
{
	public static class DbTypeHelper
	{
		private static readonly Dictionary<Type, IEnumerable<PropertyInfo>> s_propertyCache = new Dictionary<Type, IEnumerable<PropertyInfo>>();
		/// <summary>
		/// Results are cached per type. The Dictionary is not locked, so concurrent first calls for
		/// a type may race.
		/// </summary>
		public static IEnumerable<PropertyInfo> GetDbProperties(Type type)
		{
			if (!s_propertyCache.ContainsKey(type))
				s_propertyCache.Add(type, type.GetProperties().Where(p => !p.GetCustomAttributes(typeof(DbIgnoreAttribute), true).Any()));

			return s_propertyCache[type];
		}

		public static PropertyInfo GetDbKeyProperty(Type type)
		{
			// More than one [DbKey] property throws; none returns null.
			return GetDbProperties(type).SingleOrDefault(p => p.GetCustomAttributes(typeof(DbKeyAttribute), true).Any());
		}

		public static IEnumerable<PropertyInfo> GetDbNonKeyProperties(Type type)
		{
			return GetDbProperties(type).Where(p => !p.GetCustomAttributes(typeof(DbKeyAttribute), true).Any());
		}
	}
}
