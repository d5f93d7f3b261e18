using System;

namespace DependDB.Database.Entities
{
	/// <summary>
	/// The string Id is the natural key itself, so it is known before insert and must be set by the
	/// caller.
	/// </summary>
	public class DependencyCategoryEntity : KeyedEntity<DependencyCategoryEntity, String>
	{
		/// <summary>
		/// Gets or sets if the method that touches dependencies should go through indirect dependencies
		/// in similar dependencies.
		/// </summary>
		public bool TraverseIndirectDependencies { get; set; }

		/// <summary>
		/// Gets or sets if the method that touches dependencies should go through dependencies both ways
		/// </summary>
		public bool TraverseInBothDirections { get; set; }

		/// <summary>
		/// Gets or sets if the dependency summary should
		/// include direct dependencies in similar dependencies.
		/// </summary>
		public bool ShowDirectCountInSummary { get; set; }

		/// <summary>
		/// Gets or sets if the dependency summary should
		/// include indirect dependencies in similar dependencies.
		/// </summary>
		public bool ShowIndirectCountInSummary { get; set; }

		/// <summary>
		/// Matches by Id because the Id is the category name, unlike the generated Ids of other
		/// keyed entities.
		/// </summary>
		public override int GetHashCodeFromUniqueValues()
		{
			return Id.GetHashCode();
		}

		public override bool EqualsByUniqueValues(DependencyCategoryEntity other)
		{
			return Id.Equals(other.Id);
		}

		public override string GetWhereClause()
		{
			return "Id = @Id";
		}
	}
}
