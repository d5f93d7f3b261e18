/*
 * Hands the XML assembly held by an AssemblyException to the base formatter, which renders message
 * and element as HTML; the attribute binds it to AssemblyException.
 */
using System;
using System.ComponentModel.Composition;
using DependDB.Receiver.Exceptions;
using DependDB.Util.Reporting;

namespace DependDB.Receiver.ExceptionFormatters
{
	[Export(typeof(IExceptionFormatter))]
	[FormatterMetadata(typeof(AssemblyException))]
	public class AssemblyExceptionFormatter : ElementExceptionFormatter
	{
		protected override object GetElementFromException(Exception e)
		{
			return ((AssemblyException) e).Element;
		}
	}
}
