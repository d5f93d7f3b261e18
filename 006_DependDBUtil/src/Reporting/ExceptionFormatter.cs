using System;
using System.ComponentModel.Composition;

namespace DependDB.Util.Reporting {
	/// <summary>
	/// The formatter for any exception that no more specific formatter handles: its message.
	/// </summary>
	[Export(typeof(IExceptionFormatter))]
	[FormatterMetadata(typeof(Exception))]
	public class ExceptionFormatter : IExceptionFormatter {
		public string Format(Exception exception) {
			return exception.Message;
		}
	}
}
