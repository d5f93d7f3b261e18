/*
 * Raised by BuildSettings when a required setting is blank both on the command line and in the
 * configuration file.
 */
using System;

namespace DependDB.BuildProcessor
{
    public class MissingSettingsValueException : Exception
    {
        public MissingSettingsValueException(string propertyName)
            : base(string.Format("For the property '{0}' no value was given (neither in the configuration file nor as command line parameter).", propertyName))
        {
        }
    }
}
