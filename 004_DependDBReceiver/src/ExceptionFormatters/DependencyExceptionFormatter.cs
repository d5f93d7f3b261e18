/*
 * Hands the XML dependency held by a DependencyException to the base formatter, which renders
 * message and element as HTML; the attribute binds it to DependencyException.
 */
using System;
using System.ComponentModel.Composition;
using DependDB.Receiver.Exceptions;
using DependDB.Util.Reporting;

namespace DependDB.Receiver.ExceptionFormatters
{
	[Export(typeof(IExceptionFormatter))]
	[FormatterMetadata(typeof(DependencyException))]
	public class DependencyExceptionFormatter : ElementExceptionFormatter
	{
		protected override object GetElementFromException(Exception e)
		{
			return ((DependencyException) e).Element;
		}
	}
}
