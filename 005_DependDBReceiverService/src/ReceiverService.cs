/*
 * Windows service that, on each timer tick from ReceiverServiceBase, runs a ReceiverManager built
 * from a data provider and a data processor. PerformStart loads the configuration and creates
 * those collaborators. The base reads PollingIntervalInMilliseconds only after PerformStart,
 * because the interval depends on that loaded configuration.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.ServiceProcess;
using log4net;
using log4net.Config;

namespace DependDB.Receiver.Service
{
    public class ReceiverService : ReceiverServiceBase
    {
        private static readonly ILog s_log = LogManager.GetLogger(typeof(ReceiverService));
        private ServiceConfiguration _config;
        
        private IDataProvider _dataProvider;
        private IDataProcessor _dataProcessor;
        
        private IReceiverManager _receiverManager;

        private IContainer components;

        public ReceiverService()
        {
            ServiceName = "DependDB Receiver Service";
            // Points the working directory at the executable's folder so that relative paths
            // resolve against the install location.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            InitializeComponent();

            XmlConfigurator.Configure();
        }

        protected override Int32 PollingIntervalInMilliseconds
        {
            get
            {
                // Converts seconds to milliseconds; for example, the default of 600 gives 600000.
                return _config.PollingIntervalInSeconds * 1000;
            }
        }

        protected override void PerformStart()
        {
            base.PerformStart();

            try
            {
                _config = ServiceConfiguration.Current;
                _dataProvider = DataProviderManager.CreateProvider();
                _dataProcessor = DataProcessorManager.CreateProcessor();

                _receiverManager = new ReceiverManager(_dataProvider, _dataProcessor);
            }
            catch (Exception ex)
            {
                s_log.Error("PerformStart: Service failed to start due to the following error:", ex);

                // Stops the service, then rethrows so that OnStart also logs the failure.
                Stop();

                throw;
            }
        }

        protected override Boolean PerformWork()
        {
            try
            {
                // A true result makes the base run another pass immediately. Exceptions yield
                // false, so the next pass waits for the timer.
                return _receiverManager.Execute();
            }
            catch (Exception ex)
            {
                s_log.Error("Timer_Elapsed: The following error occurred:", ex);
            }
            
            return false;
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
