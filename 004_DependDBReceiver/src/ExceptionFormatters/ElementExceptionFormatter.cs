using System;
using System.Text;
using System.Net;
using DependDB.Util.Reporting;
using DependDB.Xml.Util;

namespace DependDB.Receiver.ExceptionFormatters
{
	/// <summary>
	/// Renders the message and the element that caused it as HTML, with both encoded. (WebUtility:
	/// under Mono, System.Web's HttpUtility replaces the process's configuration system.)
	/// </summary>
	public abstract class ElementExceptionFormatter : IExceptionFormatter
	{
		public string Format(Exception exception)
		{
			return String.Format("{0}<pre>{1}</pre>", WebUtility.HtmlEncode(exception.Message), FormatElement(GetElementFromException(exception)));
		}

		private string FormatElement(object element)
		{
			string elementXml = SerializationHelper.Serialize(element, new SerializationOptions
			                                                           	{Encoding = Encoding.Default, Indent = true, OmitXmlDeclaration = true, OmitXmlNamespaces = true});
			// The XML root takes the CLR type name; replacing it lets subclasses show the
			// package's own element name.
			elementXml = elementXml.Replace(element.GetType().Name, GetElementName(element));
			return WebUtility.HtmlEncode(elementXml);
		}

		protected abstract object GetElementFromException(Exception e);

		protected virtual string GetElementName(object element)
		{
			return element.GetType().Name;
		}
	}
}
