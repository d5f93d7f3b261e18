/*
 * Read side of the repositories: find a keyed entity by its key, select entities with an untyped
 * values object, or list all.
 */
using System.Collections.Generic;

namespace DependDB.Database.Repositories
{
	public interface IReadEntityRepository : IEntityRepository
	{
		TEntity Find<TEntity, TKey>(TKey key) where TEntity : KeyedEntity<TEntity, TKey>;

		IEnumerable<TEntity> Where<TEntity>(object values) where TEntity : EntityBase<TEntity>;

		IEnumerable<TEntity> All<TEntity>() where TEntity : EntityBase<TEntity>;
	}
}
