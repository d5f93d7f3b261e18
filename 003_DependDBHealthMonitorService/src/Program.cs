using System.ServiceProcess;

namespace DependDB.HealthMonitor.Service
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            // The process hosts only this service. ServiceBase.Run blocks until it stops.
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
            { 
                new HealthMonitorService()
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
