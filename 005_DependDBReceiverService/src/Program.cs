namespace DependDB.Receiver.Service
{
    using System.ServiceProcess;

    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
            { 
                new ReceiverService() 
            };
            // Blocks while the service runs; the process must be started by the service control
            // manager.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
