using System;

namespace DependDB.BuildProcessor.Exceptions
{
    /// <summary>
    /// Represents exceptions related to invalid parameters.
    /// </summary>
    public class ParameterException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DependDB.BuildProcessor.Exceptions.ParameterException"/> class.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="innerException">The inner exception, if any.</param>

        public ParameterException(string message, Exception innerException = null)
            : base(message, innerException)
        { }
    }
}
