using System;
using System.Runtime.Serialization;
using DependDB.Xml;

namespace DependDB.Receiver.Exceptions
{
	/// <summary>
	/// Carries the package project element that the error is about.
	/// </summary>
	public class ProjectException : ElementException<Project>
	{
		protected ProjectException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public ProjectException(Project project, string message, Exception innerException = null) : base(project, message, innerException)
		{
		}
	}
}
