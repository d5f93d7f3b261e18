/*
 * Disposable repository base whose transactions default to Snapshot isolation.
 */
using System;
using System.Transactions;

namespace DependDB.Database.Repositories
{
	public interface IEntityRepository : IDisposable
	{
		TransactionScope StartTransaction(IsolationLevel isolationLevel = IsolationLevel.Snapshot);
	}
}
