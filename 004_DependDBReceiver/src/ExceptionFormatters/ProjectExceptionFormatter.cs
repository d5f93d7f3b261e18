/*
 * Hands the XML project held by a ProjectException to the base formatter, which renders message
 * and element as HTML; the attribute binds it to ProjectException.
 */
using System;
using System.ComponentModel.Composition;
using DependDB.Receiver.Exceptions;
using DependDB.Util.Reporting;

namespace DependDB.Receiver.ExceptionFormatters
{
	[Export(typeof(IExceptionFormatter))]
	[FormatterMetadata(typeof(ProjectException))]
	public class ProjectExceptionFormatter : ElementExceptionFormatter
	{
		protected override object GetElementFromException(Exception e)
		{
			return ((ProjectException) e).Element;
		}
	}
}
