/*
 * Formats DependencyPartException reports, labelling the serialized part with the exception's
 * ElementName instead of its type name.
 */
using System;
using System.ComponentModel.Composition;
using DependDB.Receiver.Exceptions;
using DependDB.Util.Reporting;

namespace DependDB.Receiver.ExceptionFormatters
{
	[Export(typeof(IExceptionFormatter))]
	[FormatterMetadata(typeof(DependencyPartException))]
	public class DependencyPartExceptionFormatter : ElementExceptionFormatter
	{
		/// <summary>
		/// Set by GetElementFromException, which Format calls before FormatElement reads the value
		/// through GetElementName.
		/// </summary>
		private string _elementName;
		protected override object GetElementFromException(Exception e)
		{
			DependencyPartException exception = (DependencyPartException)e;
			_elementName = exception.ElementName;
			return exception.Element;
		}

		protected override string GetElementName(object element)
		{
			return _elementName;
		}
	}
}
