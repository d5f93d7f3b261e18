/*
 * Raised when the configuration file is absent; the message shows the path expanded against the
 * current working directory.
 */
using System.IO;

namespace DependDB.BuildProcessor.Exceptions
{
    public class MissingConfigurationException : ConfigurationException
    {
        public MissingConfigurationException(string configFilePath)
            : base(string.Format("No configuration file could be found at '{0}'!",
                                 Path.GetFullPath(configFilePath)), null)
        {
        }
    }
}
