/*
 * Exposes the "queries/count" configuration section with two required integer limits, one for
 * project counts and one for dependency counts.
 */
using System;
using System.Configuration;

namespace DependDB.WebService.Queries
{
    public class CountQueryConfiguration : ConfigurationSection
    {
        /// <summary>
        /// Read once when the type is first used; `as` gives null when the section has another
        /// type, so Settings can return null.
        /// </summary>
        static readonly CountQueryConfiguration s_settings = ConfigurationManager.GetSection("queries/count") as CountQueryConfiguration;

        public static CountQueryConfiguration Settings
        {
            get
            {
                return s_settings;
            }
        }

        /// <summary>
        /// IsRequired makes configuration loading fail when the attribute is absent.
        /// </summary>
        [ConfigurationProperty("abortProjectCountAt", IsRequired = true)]
        public Int32 AbortProjectCountAt
        {
            get { return (Int32)base["abortProjectCountAt"]; }
            set { base["abortProjectCountAt"] = value; }
        }

        [ConfigurationProperty("abortDependencyCountAt", IsRequired = true)]
        public Int32 AbortDependencyCountAt
        {
            get { return (Int32)base["abortDependencyCountAt"]; }
            set { base["abortDependencyCountAt"] = value; }
        }
    }
}
