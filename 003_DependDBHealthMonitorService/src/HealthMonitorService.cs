/*
 * Runs the health monitor as a Windows service: the base class calls PerformStart once, then
 * PerformWork on a worker thread until it returns false or a stop is requested, and calls
 * PerformEnd only if the loop ended without a stop request. PerformStart creates the monitor that
 * both later calls use.
 */
using log4net;
using log4net.Config;
using System;
using System.ComponentModel;
using System.IO;

namespace DependDB.HealthMonitor.Service
{
    public class HealthMonitorService : HealthMonitorServiceBase
    {
	    static readonly ILog s_log = LogManager.GetLogger(typeof(HealthMonitorService));

	    private IHealthMonitor _healthMonitor;

        private IContainer components;

        public HealthMonitorService()
        {
			ServiceName = "DependDB HealthMonitor Service";

            // log4net + Windows service compat issue fix
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

            InitializeComponent();

            // set up logging
            XmlConfigurator.Configure();
        }

        protected override void PerformStart()
        {
            base.PerformStart();

            try {
                _healthMonitor = new HealthMonitor();
            } catch (Exception e) {
                s_log.Error("PerformStart: Service failed to start due to the following error:", e);
                // Requests a stop before rethrowing; the base OnStart then logs the error again
                // and rethrows it.
                Stop();
                throw;
            }
        }

        protected override void PerformEnd() {
            _healthMonitor.SendReport();
        }

        protected override bool PerformWork() {
            try {
                return _healthMonitor.ExecuteNext();
            } catch (Exception e) {
	            // An error is logged and handled like a false result, so the loop ends and the
	            // report is still sent.
	            s_log.Error("PerformWork: The following error occurred:", e);
            }
            return false;
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
