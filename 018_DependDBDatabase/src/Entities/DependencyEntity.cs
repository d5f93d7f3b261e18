/*
 * Holds one dependency row that links a dependent part to a referenced part through a dependency
 * type, with no id of its own. Setting a navigation object copies its Id into the matching column,
 * so a related entity needs its Id assigned before it is attached. Identity, hashing and the where
 * clause use only the three foreign key ids.
 */
using System;
using System.Collections.Generic;

namespace DependDB.Database.Entities
{
	public class DependencyEntity : EntityBase<DependencyEntity>
	{
		#region Properties

		public Int32 DependencyTypeId { get; set; }
		public Int64 ReferencedPartId { get; set; }
		public Int64 DependentPartId { get; set; }

		private DependencyTypeEntity _dependencyType;
		[DbIgnore]
		public DependencyTypeEntity DependencyType
		{
			get { return _dependencyType; }
			set
				{
					_dependencyType = value;
					// The id is copied once, at assignment, and does not follow later changes to
					// the object's Id; since value.Id is read without a check, assigning null
					// throws.
					DependencyTypeId = value.Id;
				}
		}

		private DependencyPartEntity _referencedPart;
		[DbIgnore]
		public DependencyPartEntity ReferencedPart
		{
			get { return _referencedPart; }
			set
				{
					_referencedPart = value;
					ReferencedPartId = value.Id;
				} 
		}

		private DependencyPartEntity _dependentPart;
		[DbIgnore]
		public DependencyPartEntity DependentPart
		{
			get { return _dependentPart; }
			set
				{
					_dependentPart = value;
					DependentPartId = value.Id;
				}
		}

		/// <summary>
		/// This represents a HashSet of dependency parts that where actually referenced 
		/// by the referenced part. The referenced part then simply represents a parent to 
		/// this set (partial name for example).
		/// </summary>
		private readonly HashSet<DependencyPartEntity> _baseParts = new HashSet<DependencyPartEntity>();
		/// <summary>
		/// Excluded from the row and from identity, so two dependencies with different base parts
		/// still compare equal.
		/// </summary>
		[DbIgnore]
		public HashSet<DependencyPartEntity> BaseParts
		{
			get { return _baseParts; }
		}

		#endregion

		public override int GetHashCodeFromUniqueValues()
		{
			return DependencyTypeId.GetHashCode()
					^ ReferencedPartId.GetHashCode()
					^ DependentPartId.GetHashCode();
		}

		public override bool EqualsByUniqueValues(DependencyEntity other)
		{
			return DependencyTypeId.Equals(other.DependencyTypeId)
					&& ReferencedPartId.Equals(other.ReferencedPartId)
					&& DependentPartId.Equals(other.DependentPartId);
		}

		public override string GetWhereClause()
		{
			return "DependencyTypeId = @DependencyTypeId AND ReferencedPartId = @ReferencedPartId AND DependentPartId = @DependentPartId";
		}
	}
}
