/*
 * Maps one notification recipient entry and requires both an address and an EmailType attribute;
 * the type decides whether the collection lists the address under To or Cc.
 */
using System.Configuration;

namespace DependDB.HealthMonitor.Configuration.Notification
{
    public class EmailElement : ConfigurationElement
    {
        [ConfigurationProperty("address", IsRequired = true)]
        public string Address
        {
            get { return (string)this["address"]; }
            set { this["address"] = value; }
        }

        [ConfigurationProperty("type", IsRequired = true)]
        public EmailType Type
        {
            get { return (EmailType)this["type"]; }
            set { this["type"] = value; }
        }
    }
}
