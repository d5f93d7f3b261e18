using System;
using System.Runtime.Serialization;

namespace DependDB.Receiver.Exceptions
{
	/// <summary>
	/// An error of the database inserter that is not about one package element.
	/// </summary>
	public class DatabaseInserterException : Exception
	{
		protected DatabaseInserterException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public DatabaseInserterException(string message) : base(message)
		{
		}
	}
}
