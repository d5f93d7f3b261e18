using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace DependDB.Receiver
{
    /// <summary>
    /// The receiver's settings, read from the section "dependDbConfiguration/receiver".
    /// </summary>
    public class ReceiverConfiguration : ConfigurationSection
    {
        /// <summary>
        /// Loaded once, when the class is first used; null when the section is missing.
        /// </summary>
        private static readonly ReceiverConfiguration s_settings = ConfigurationManager.GetSection("dependDbConfiguration/receiver") as ReceiverConfiguration;

        public static ReceiverConfiguration Settings
        {
            get { return s_settings; }
        }

        /// <summary>
        /// The export name of the data provider, e.g. "FileDataProvider".
        /// </summary>
        [ConfigurationProperty("dataProvider")]
        public string DataProvider
        {
            get { return (string)this["dataProvider"]; }
            set { this["dataProvider"] = value; }
        }

        /// <summary>
        /// The export name of the data processor, e.g. "DatabaseInserterDataProcessor".
        /// </summary>
        [ConfigurationProperty("dataProcessor")]
        public string DataProcessor
        {
            get { return (string)this["dataProcessor"]; }
            set { this["dataProcessor"] = value; }
        }

        /// <summary>
        /// Comma-separated addresses that get every result mail and the admin mails.
        /// </summary>
        [ConfigurationProperty("adminEmails", DefaultValue = "")]
        public string AdminEmailList
        {
            get { return (string)this["adminEmails"]; }
            set { this["adminEmails"] = value; }
        }

        public IEnumerable<string> AdminEmails
        {
            get { return AdminEmailList.Split(',').Select(a => a.Trim()).Where(a => a.Length > 0); }
        }

        [ConfigurationProperty("backupEnabled", DefaultValue = false)]
        public bool BackupEnabled
        {
            get { return (bool)this["backupEnabled"]; }
            set { this["backupEnabled"] = value; }
        }

        [ConfigurationProperty("backupPath", DefaultValue = "Backup")]
        public string BackupPath
        {
            get { return (string)this["backupPath"]; }
            set { this["backupPath"] = value; }
        }

        /// <summary>
        /// The folder the FileDataProvider takes packages from.
        /// </summary>
        [ConfigurationProperty("inputDirectory", DefaultValue = "Input")]
        public string InputDirectory
        {
            get { return (string)this["inputDirectory"]; }
            set { this["inputDirectory"] = value; }
        }

        /// <summary>
        /// The file name pattern of the packages in the input folder.
        /// </summary>
        [ConfigurationProperty("fileMask", DefaultValue = "*.xml")]
        public string FileMask
        {
            get { return (string)this["fileMask"]; }
            set { this["fileMask"] = value; }
        }

        /// <summary>
        /// The POP3 server the PopDataProvider takes package mails from.
        /// </summary>
        [ConfigurationProperty("popHost")]
        public string PopHost
        {
            get { return (string)this["popHost"]; }
            set { this["popHost"] = value; }
        }

        [ConfigurationProperty("popPort", DefaultValue = 110)]
        public int PopPort
        {
            get { return (int)this["popPort"]; }
            set { this["popPort"] = value; }
        }

        /// <summary>
        /// The login of the mailbox the packages are mailed to.
        /// </summary>
        [ConfigurationProperty("popUserName")]
        public string PopUserName
        {
            get { return (string)this["popUserName"]; }
            set { this["popUserName"] = value; }
        }

        [ConfigurationProperty("popPassword")]
        public string PopPassword
        {
            get { return (string)this["popPassword"]; }
            set { this["popPassword"] = value; }
        }
    }
}
