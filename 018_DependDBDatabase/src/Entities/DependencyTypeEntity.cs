/*
 * A named dependency type with forward and backward descriptions, identified by Name; setting
 * DependencyCategory stores that category's Id in the Category column.
 */
using System;

namespace DependDB.Database.Entities
{
	public class DependencyTypeEntity : KeyedEntity<DependencyTypeEntity, int>
	{
		public string Name { get; set; }
		public string Category { get; set; }
		public string ForwardDescription { get; set; }
		public string BackwardDescription { get; set; }

		private DependencyCategoryEntity _dependencyCategory;
		[DbIgnore]
		public DependencyCategoryEntity DependencyCategory
		{
			get { return _dependencyCategory; }
			set
			{
				_dependencyCategory = value;
				Category = value.Id;
			}
		}

		public override int GetHashCodeFromUniqueValues()
		{
			return Name.GetHashCode();
		}

		public override bool EqualsByUniqueValues(DependencyTypeEntity other)
		{
			return Name.Equals(other.Name);
		}

		public override string GetWhereClause()
		{
			return "Name = @Name";
		}
	}
}
