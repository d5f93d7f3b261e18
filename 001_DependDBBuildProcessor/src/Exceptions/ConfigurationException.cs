/*
 * Exception base whose protected constructor lets only derived types create it, forwarding the
 * message and optional cause.
 */
using System;

namespace DependDB.BuildProcessor.Exceptions
{
    public class ConfigurationException : Exception
    {
        protected ConfigurationException(string message, Exception innerException = null)
            : base(message, innerException) { }
    }
}
