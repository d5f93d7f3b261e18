/*
 * Adds writes to the read side: insert, update and delete; the two-type Insert takes only keyed
 * entities and returns their key.
 */
namespace DependDB.Database.Repositories
{
	public interface IEditEntityRepository : IReadEntityRepository
	{
		void Insert<TEntity>(TEntity entity) where TEntity : EntityBase<TEntity>;

		TKey Insert<TEntity, TKey>(TEntity entity) where TEntity : KeyedEntity<TEntity, TKey>;

		void Update<TEntity>(TEntity entity) where TEntity : EntityBase<TEntity>;

		void Delete<TEntity>(TEntity entity) where TEntity : EntityBase<TEntity>;
	}
}
