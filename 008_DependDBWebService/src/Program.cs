using System;
using System.Configuration;
using System.ServiceModel.Web;
using System.Threading;

namespace DependDB.WebService
{
  /// <summary>
  /// Start program in place of IIS: hosts DependDBService at the base address that App.config
  /// gives it (appSettings baseAddress) and serves until the process is stopped.
  /// </summary>
  public static class Program
  {
    public static void Main ()
    {
      using (var host = new WebServiceHost (typeof (DependDBService), new Uri (ConfigurationManager.AppSettings["baseAddress"])))
      {
        host.Open();
        Console.WriteLine ("DependDB web service listening at {0}", host.BaseAddresses[0]);
        Thread.Sleep (Timeout.Infinite);
      }
    }
  }
}
