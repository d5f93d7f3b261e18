using System;
using System.IO;
using System.Reflection;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;

namespace DependDB.Receiver
{
  /// <summary>
  /// Creates DataProvider instances based on the specified MEF exported name.
  /// </summary>
  public static class DataProviderManager
  {
    /// <summary>
    /// Reference to an instance of the IDataProvider interface, managed by MEF.
    /// </summary>
    [Import(typeof(IDataProvider))] private static IDataProvider s_dataProvider;
    
    /// <summary>
    /// Creates an instance of an <see cref="IDataProvider"/> type for the type specified in the app.config file.
    /// </summary>
    /// <returns>An instance of an <see cref="IDataProvider"/></returns>
    public static IDataProvider CreateProvider()
    {
      // The configured name must match an Export contract name, such as "FileDataProvider" or
      // "PopDataProvider".
      string exportedName = ReceiverConfiguration.Settings.DataProvider;

      if (string.IsNullOrEmpty(exportedName))
      {
        throw new Exception(@"No data provider specified in the app.config file.");
      }

      AggregateCatalog aggregateCatalog = new AggregateCatalog();

      // Catalogs are searched in the working directory, the calling assembly and an optional
      // "DataProviders" subfolder relative to the working directory.
      aggregateCatalog.Catalogs.Add(new DirectoryCatalog(Environment.CurrentDirectory));
      aggregateCatalog.Catalogs.Add(new AssemblyCatalog(Assembly.GetCallingAssembly()));
      if (Directory.Exists("DataProviders"))
      {
        aggregateCatalog.Catalogs.Add(new DirectoryCatalog("DataProviders"));
      }

      var container = new CompositionContainer(aggregateCatalog);
      // GetExportedValueOrDefault throws if more than one export matches the name, and returns
      // null if none matches.
      s_dataProvider = container.GetExportedValueOrDefault<IDataProvider>(exportedName);
      if (s_dataProvider == null)
      {
        throw new Exception("Could not find data provider with exported name " + exportedName);
      }

      return s_dataProvider;
    }
  }
}
