/*
 * Compares entities by their unique values rather than by their Equals, which keyed entities base
 * on Id.
 */
using System.Collections.Generic;

namespace DependDB.Database
{
	public class EntityComparer : IEqualityComparer<IEntityBase>
	{
		public bool Equals(IEntityBase x, IEntityBase y)
		{
			return x.EqualsByUniqueValues(y);
		}

		public int GetHashCode(IEntityBase obj)
		{
			return obj.GetHashCodeFromUniqueValues();
		}
	}
}
