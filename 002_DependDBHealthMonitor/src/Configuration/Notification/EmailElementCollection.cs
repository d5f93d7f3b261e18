/*
 * Holds the configured recipients keyed by address, so each address stands for one entry.
 * ToAddresses and CcAddresses filter that list by EmailType each time they are enumerated, in
 * configuration order, and yield only the address strings.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace DependDB.HealthMonitor.Configuration.Notification
{
    public class EmailElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new EmailElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((EmailElement)element).Address;
        }

        public IEnumerable<string> ToAddresses
        {
            get { return this.Cast<EmailElement>().Where(a => a.Type == EmailType.To).Select(a => a.Address); }
        }

        public IEnumerable<string> CcAddresses
        {
            get { return this.Cast<EmailElement>().Where(a => a.Type == EmailType.Cc).Select(a => a.Address); }
        }
    }
}
