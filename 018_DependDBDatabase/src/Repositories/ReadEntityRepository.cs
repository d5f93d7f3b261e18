/*
 * Reads entities through Dapper on the shared connection, using SQL from StatementGenerator.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;

namespace DependDB.Database.Repositories
{
	public abstract class ReadEntityRepository : EntityRepository, IReadEntityRepository
	{
		public TEntity Find<TEntity, TKey>(TKey key) where TEntity : KeyedEntity<TEntity, TKey>
		{
			// Returns null when no row has the key.
			return Db.Query<TEntity>(StatementGenerator.GenerateSelectById<TEntity, TKey>(), new { Id = key }).SingleOrDefault();
		}

		public IEnumerable<TEntity> Where<TEntity>(object values) where TEntity : EntityBase<TEntity>
		{
			// An argument object with no public properties, such as new { }, means no filter and
			// falls back to All; a null argument throws.
			return values.GetType().GetProperties().Any() ? 
				Db.Query<TEntity>(StatementGenerator.GenerateSelectWhere<TEntity>(values), values) 
				: All<TEntity>();
		}

		public IEnumerable<TEntity> All<TEntity>() where TEntity : EntityBase<TEntity>
		{
			return Db.Query<TEntity>(StatementGenerator.GenerateSelectAll<TEntity>());
		}
	}
}
