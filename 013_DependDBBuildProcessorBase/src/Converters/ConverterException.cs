/*
 * An exception that carries a message and, optionally, the exception that caused it.
 */
using System;

namespace DependDB.BuildProcessor.Base.Converters
{
    public class ConverterException : Exception
    {
        public ConverterException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
