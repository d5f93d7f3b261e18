/*
 * Owns one open connection for the repository's lifetime, which is closed and released on Dispose.
 */
using System;
using System.Data.Common;
using System.Transactions;

namespace DependDB.Database.Repositories
{
	public abstract class EntityRepository : IEntityRepository, IDisposable
	{
		public DbConnection Db;

		public EntityRepository(string connectionString = null)
		{
			Db = DatabaseConnectionHelper.GetOpenConnection(connectionString);
		}

		public TransactionScope StartTransaction(IsolationLevel isolationLevel = IsolationLevel.Snapshot)
		{
			TransactionScope transScope = new TransactionScope(TransactionScopeOption.Required
				, new TransactionOptions { IsolationLevel = isolationLevel, Timeout = TimeSpan.Zero});
			
			// The connection was opened in the constructor, before this scope existed, so it has
			// to join the new ambient transaction explicitly; callers must complete and dispose
			// the returned scope.
			Db.EnlistTransaction(Transaction.Current);
			return transScope;
		}

		public void Dispose()
		{
			if (Db != null)
			{
				Db.Close();
				Db.Dispose();
				Db = null;
			}
		}
	}
}
