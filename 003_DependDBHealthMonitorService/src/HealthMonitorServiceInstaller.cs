/*
 * Registers the service with Windows at install time: the process runs under the NetworkService
 * account and the service starts automatically. ServiceName here must match the name set in
 * HealthMonitorService's constructor.
 */
using System.Configuration.Install;
using System.ServiceProcess;
using System.ComponentModel;

namespace DependDB.HealthMonitor.Service
{
    [RunInstaller(true)]
    public class HealthMonitorServiceInstaller : Installer
    {
        private IContainer components;
        private ServiceProcessInstaller HealthMonitorServiceProcessInstaller;
        private ServiceInstaller HealthMonitorServiceServiceInstaller;

        public HealthMonitorServiceInstaller()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            HealthMonitorServiceProcessInstaller = new ServiceProcessInstaller();
            HealthMonitorServiceServiceInstaller = new ServiceInstaller();

            HealthMonitorServiceProcessInstaller.Account = ServiceAccount.NetworkService;
            HealthMonitorServiceProcessInstaller.Password = null;
            HealthMonitorServiceProcessInstaller.Username = null;

            HealthMonitorServiceServiceInstaller.Description = "Performs queries and sends a report if they took too long.";
            HealthMonitorServiceServiceInstaller.DisplayName = "DependDB HealthMonitor Service";
            HealthMonitorServiceServiceInstaller.ServiceName = "DependDB HealthMonitor Service";
            HealthMonitorServiceServiceInstaller.StartType = ServiceStartMode.Automatic;

            Installers.AddRange(new Installer[] {
                HealthMonitorServiceProcessInstaller,
                HealthMonitorServiceServiceInstaller
            });
        }
    }
}
