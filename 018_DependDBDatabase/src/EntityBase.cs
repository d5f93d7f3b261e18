using System;

namespace DependDB.Database
{
	/// <summary>
	/// Base class for all entities.
	/// </summary>
	/// <typeparam name="T">The type of actual entity, i.e. the class that inherits this one.</typeparam>
	public abstract class EntityBase<T> : IEntityBase
		where T : class
	{
		/// <summary>
		/// Gets an int that represents the values of the unique properties. I.e. not the database key.
		/// </summary>
		/// <returns>An int </returns>
		public abstract Int32 GetHashCodeFromUniqueValues();

		/// <summary>
		/// Tells if another instance is equal to this one based on the unique properties. I.e. not the database key.
		/// </summary>
		/// <param name="other">An instance of the same entity type to compare to</param>
		/// <returns><true/> if the entities are equal, <false/> otherwise.</returns>
		public abstract bool EqualsByUniqueValues(T other);

		#region Mapper helper methods

		/// <summary>
		/// Gets part of a where clause, that selects this entity based on the unique properties (not the db key).
		/// </summary>
		/// <returns>A where clause</returns>
		public abstract string GetWhereClause();

		/// <summary>
		/// Returns the object whose properties bind the @ parameters named in GetWhereClause; by
		/// default the entity itself supplies them.
		/// </summary>
		public virtual Object GetWhereParameters()
		{
			return this;
		}

		/// <summary>
		/// Copies the data from one entity to another. This is used at times where one entity needs to include the other
		/// It will copy all properties that should not be saved in the database. Properties normally saved in the database will
		/// not be copied by this method.
		/// All inherited classes should override this method and call this to get similar behaviour, unless they override a database property 
		/// with a non-database property.
		/// </summary>
		/// <param name="entity"></param>
		public virtual void CopyNonDbProperties(T entity)
		{
		}

		#endregion

		#region IEntityBase methods

		/// <summary>
		/// Lets code holding only IEntityBase compare entities; any object that is not a T is
		/// unequal rather than an error.
		/// </summary>
		public bool EqualsByUniqueValues(Object other)
		{
			T t = other as T;
			return t != null && EqualsByUniqueValues(t);
		}

		#endregion

		/// <summary>
		/// Equality and hashing default to the unique values, so a plain HashSet or Dictionary of
		/// unsaved entities merges records with the same natural key.
		/// </summary>
		public override int GetHashCode()
		{
			return GetHashCodeFromUniqueValues();
		}

		public override bool Equals(Object obj)
		{
			return EqualsByUniqueValues(obj);
		}
	}

	/// <summary>
	/// Base for entities with a single [DbKey] Id column that the database assigns or that holds
	/// the natural key.
	/// </summary>
	public abstract class KeyedEntity<TEntity, TKey> : EntityBase<TEntity>
		where TEntity : class
	{
		/// <summary>
		/// Gets or sets the id of this entity.
		/// </summary>
		[DbKey]
		public TKey Id { get; set; }

		/// <summary>
		/// Keyed entities compare by database Id instead, so two unsaved ones share the default Id
		/// and count as equal; use EntityComparer to match by natural key.
		/// </summary>
		public override bool Equals(Object obj)
		{
			return obj is KeyedEntity<TEntity, TKey> && ((KeyedEntity<TEntity, TKey>)obj).Id.Equals(Id);
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}
	}
}
