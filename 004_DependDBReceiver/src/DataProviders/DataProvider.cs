/*
 * Base for package sources: subclasses supply the sequence, and Receive hands out at most
 * batchSize packages that are not ignored.
 */
using System.Collections.Generic;
using System.Linq;

namespace DependDB.Receiver.DataProviders
{
	public abstract class DataProvider : IDataProvider
	{
		protected abstract IEnumerable<DataPackage> CreateEnumerable();

		public IEnumerable<DataPackage> Receive(int batchSize)
		{
			// Except matches by UniqueId through DataPackage.Equals and also drops repeated ids.
			return CreateEnumerable()
				.Except(_ignoredPackages)
				.Take(batchSize);
		}

		public abstract void Delete(DataPackage data);

		public void IgnorePackage(DataPackage data)
		{
			_ignoredPackages.Add(data);
		}

		public abstract void MarkAsFailed(DataPackage data);

		private readonly List<DataPackage> _ignoredPackages = new List<DataPackage>();
	}
}
