/*
 * Builds Dependency objects in which one referenced part gets a single dependent part tagged with
 * the dependency type's name. The grouping overload marks each grouped element as UsesIndirect and
 * adds the requested type only for the group's key.
 */
using System.Collections.Generic;
using System.Linq;
using DependDB.Analyzer.Base;
using DependDB.Util;
using DependDB.Xml;

namespace DependDB.Analyzer.Helpers
{
	/// <summary>
	/// Helper class which creates dependencies between a referenced and a dependent dependency part.
	/// </summary>
	public static class DependencyHelpers
	{
		public static Dependency Create(DependencyType type, DependencyPart referenced, DependencyPart dependent)
		{
			ArgumentUtility.CheckNotNull("referenced", referenced);
			ArgumentUtility.CheckNotNull("dependent", dependent);

			// Dependents always holds exactly one element here.
			var dependency = new Dependency
			             	{
			             		Referenced = referenced,
			             		Dependents = new[] {DependencyPartToTypedDependencyPart(dependent, type)}
			             	};

			return dependency;
		}

		/// <summary>
		/// For a key K with elements A and B, this yields A and B as UsesIndirect and then K with
		/// the given type.
		/// </summary>
		public static IEnumerable<Dependency> Create(DependencyType type, IGrouping<DependencyPart, DependencyPart> referenceds, DependencyPart dependent)
		{
			ArgumentUtility.CheckNotNull("referenceds", referenceds);
			ArgumentUtility.CheckNotNull("dependent", dependent);
			
			// The result is deferred, so dependencies are created on enumeration, and a new set is
			// built each time it is enumerated.
			var result = referenceds.Select(referenced => Create(DependencyType.UsesIndirect, referenced, dependent));

			// With a null key, only the UsesIndirect dependencies are returned.
			if (referenceds.Key != null)
				result = result.Concat(Create(type, referenceds.Key, dependent));

			return result;
		}

		private static TypedDependencyPart DependencyPartToTypedDependencyPart(DependencyPart dependencyPart, DependencyType type)
		{                       
			// The enum's name is stored as a string, for example TypeOf becomes "TypeOf".
			return new TypedDependencyPart(dependencyPart) {dependencyType = type.ToString()};

		}
	}
}
