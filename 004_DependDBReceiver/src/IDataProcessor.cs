/*
 * Contract for handling one data package, reporting to a caller reporter and a separate admin
 * reporter.
 */
using DependDB.Database;
using DependDB.Receiver.DataProviders;
using DependDB.Database.Entities;
using DependDB.Xml;
using DependDB.Util;
using DependDB.Util.Reporting;

namespace DependDB.Receiver
{
  public interface IDataProcessor
  {
    void Process(DataPackage data, IReporter reporter, IReporter adminReporter);
  }
}
