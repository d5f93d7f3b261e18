/*
 * Resolves the data processor whose MEF export name is given in the receiver settings, and returns
 * it. The catalog searches the working directory, the calling assembly and, if it exists, a
 * relative DataProcessors folder. An empty setting or an unmatched name throws.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Reflection;

namespace DependDB.Receiver
{
	public static class DataProcessorManager
	{
		[Import(typeof(IDataProcessor))]
		private static IDataProcessor s_dataProcessor;

		public static IDataProcessor CreateProcessor()
		{
			string dataProcessorName = ReceiverConfiguration.Settings.DataProcessor;
			if (String.IsNullOrEmpty(dataProcessorName))
			{
				throw new Exception("No data processor specified in the app.config file.");
			}

			var aggregateCatalog = new AggregateCatalog();
			aggregateCatalog.Catalogs.Add(new DirectoryCatalog(Environment.CurrentDirectory));
			aggregateCatalog.Catalogs.Add(new AssemblyCatalog(Assembly.GetCallingAssembly()));
			if (Directory.Exists("DataProcessors"))
			{
				aggregateCatalog.Catalogs.Add(new DirectoryCatalog("DataProcessors"));
			}
			var container = new CompositionContainer(aggregateCatalog);
			// GetExportedValueOrDefault yields null when no export has this contract name, and
			// throws when several do.
			s_dataProcessor = container.GetExportedValueOrDefault<IDataProcessor>(dataProcessorName);

			if (s_dataProcessor == null)
			{
				throw new Exception("Could not find data processor with exported name " + dataProcessorName);
			}

			return s_dataProcessor;
		}
	}
}
