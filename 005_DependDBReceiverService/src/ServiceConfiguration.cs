/*
 * Configuration section that holds the polling interval, read once from the application
 * configuration.
 */
using System;
using System.Configuration;

namespace DependDB.Receiver.Service
{
    public class ServiceConfiguration : ConfigurationSection
    {
        /// <summary>
        /// Loaded once, at type initialization. The as-cast yields null if the section is absent or
        /// of another type, so Current can be null.
        /// </summary>
        private static readonly ServiceConfiguration s_settings = ConfigurationManager.GetSection("dependDbConfiguration/dependDbService") as ServiceConfiguration;

        public static ServiceConfiguration Current
        {
            get
            {
                return s_settings;
            }
        }

        [ConfigurationProperty("pollingIntervalInSeconds", DefaultValue = 600)]
        public Int32 PollingIntervalInSeconds
        {
            get
            {
                return (Int32)this["pollingIntervalInSeconds"];
            }
            set
            {
                this["pollingIntervalInSeconds"] = value;
            }
        }
    }
}
