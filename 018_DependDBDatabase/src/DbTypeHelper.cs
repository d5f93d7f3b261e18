/*
 * Uses reflection on an entity type to list the properties that map to columns, leaving out those
 * marked DbIgnore. It then splits that list into the single DbKey property and all the others, and
 * both splits read from the per-type cache. The cached value is a deferred LINQ query, so the
 * attribute filter runs again each time it is enumerated.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace DependDB.Database
{
	public static class DbTypeHelper
	{
		private static readonly ConcurrentDictionary<Type, IEnumerable<PropertyInfo>> s_propertyCache = new ConcurrentDictionary<Type, IEnumerable<PropertyInfo>>();
		/// <summary>
		/// Results are cached per type, in a concurrent dictionary, so concurrent first calls for a
		/// type are safe.
		/// </summary>
		public static IEnumerable<PropertyInfo> GetDbProperties(Type type)
		{
			if (!s_propertyCache.ContainsKey(type))
				s_propertyCache.TryAdd(type, type.GetProperties().Where(p => !p.GetCustomAttributes(typeof(DbIgnoreAttribute), true).Any()));

			return s_propertyCache[type];
		}

		public static PropertyInfo GetDbKeyProperty(Type type)
		{
			// SingleOrDefault returns null when no property carries DbKey and throws when two or
			// more do.
			return GetDbProperties(type).SingleOrDefault(p => p.GetCustomAttributes(typeof(DbKeyAttribute), true).Any());
		}

		public static IEnumerable<PropertyInfo> GetDbNonKeyProperties(Type type)
		{
			return GetDbProperties(type).Where(p => !p.GetCustomAttributes(typeof(DbKeyAttribute), true).Any());
		}
	}
}
