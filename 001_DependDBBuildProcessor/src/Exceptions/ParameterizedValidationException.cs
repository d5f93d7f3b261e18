/*
 * Message-only exception that the accessor builder throws for duplicate parameter names.
 */
using System;

namespace DependDB.BuildProcessor.Exceptions
{
	public class ParameterizedValidationException : Exception
	{
		public ParameterizedValidationException(string message) : base(message)
		{
		}
	}
}
