/*
 * Writes entities through Dapper with SQL from StatementGenerator, filling the parameters from the
 * entity's properties.
 */
using System;
using Dapper;
using System.Linq;

namespace DependDB.Database.Repositories
{
	public class EditEntityRepository : ReadEntityRepository, IEditEntityRepository
	{
		public void Insert<TEntity>(TEntity entity) where TEntity : EntityBase<TEntity>
		{
			Db.Execute(StatementGenerator.GenerateInsert<TEntity>(), entity);
		}

		public TKey Insert<TEntity, TKey>(TEntity entity) where TEntity : KeyedEntity<TEntity, TKey>
		{
			// Integral keys are read as decimal and converted to TKey, so a returned 42m becomes
			// 42L for an Int64 key; other key types are read directly.
			if (IsNumeric<TKey>())
				entity.Id = (TKey) Convert.ChangeType(Db.Query<decimal>(StatementGenerator.GenerateInsert<TEntity>(), entity).Single(), typeof(TKey));
			else
				entity.Id = Db.Query<TKey>(StatementGenerator.GenerateInsert<TEntity>(), entity).Single();
			return entity.Id;
		}

		private bool IsNumeric<T>()
		{
			TypeCode typeCode = Type.GetTypeCode(typeof (T));
			return typeCode == TypeCode.Int16 || typeCode == TypeCode.Int32 || typeCode == TypeCode.Int64;
		}

		public void Update<TEntity>(TEntity entity) where TEntity : EntityBase<TEntity>
		{
			string updateStatement = StatementGenerator.GenerateUpdate<TEntity>();
			// When the generator returns null, no command runs.
			if (updateStatement != null)
				Db.Execute(updateStatement, entity);
		}

		public void Delete<TEntity>(TEntity entity) where TEntity : EntityBase<TEntity>
		{
			Db.Execute(StatementGenerator.GenerateDelete<TEntity>(), entity);
		}
	}
}
