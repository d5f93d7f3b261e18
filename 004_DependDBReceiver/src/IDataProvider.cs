/*
 * Source of data packages: a batch is received, then each is deleted, marked failed or ignored.
 */
using System.Collections.Generic;

using DependDB.Receiver.DataProviders;

namespace DependDB.Receiver
{
  public interface IDataProvider
  {
    IEnumerable<DataPackage> Receive(int batchSize);
    void Delete(DataPackage data);
    void MarkAsFailed(DataPackage data);
    void IgnorePackage(DataPackage data);
  }
}
