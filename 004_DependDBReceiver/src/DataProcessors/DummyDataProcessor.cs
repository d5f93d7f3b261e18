/*
 * Exported as DummyDataProcessor, so choosing that name in configuration gives a processor that
 * only logs each package's id and stores nothing.
 */
using System.ComponentModel.Composition;
using DependDB.Receiver.DataProviders;
using DependDB.Util.Reporting;
using log4net;

namespace DependDB.Receiver.DataProcessors
{
	[Export("DummyDataProcessor", typeof(IDataProcessor))]
	public class DummyDataProcessor : IDataProcessor
	{
		private static readonly ILog s_log = LogManager.GetLogger(typeof(DummyDataProcessor));

		public void Process(DataPackage data, IReporter reporter, IReporter adminReporter)
		{
			s_log.InfoFormat("Processing dummy data: {0}", data.UniqueId);
		}
	}
}
