using System;

namespace DependDB.Database
{
	/// <summary>
	/// Compares entities of any type by their unique values (not the database key).
	/// </summary>
	public interface IEntityBase
	{
		Int32 GetHashCodeFromUniqueValues();

		bool EqualsByUniqueValues(Object other);
	}
}
