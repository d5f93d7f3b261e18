/*
 * Exception type that passes its message and an optional inner cause straight to the base
 * Exception.
 */
using System;

namespace DependDB.BuildProcessor.Exceptions
{
    public class CommandLineArgumentException : Exception
    {
        public CommandLineArgumentException(string message, Exception innerException = null)
            : base(message, innerException) { }
    }
}
