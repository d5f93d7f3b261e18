/*
 * Adapts IConverter to XML input: the argument is cast to an XmlElement, reparsed into a LINQ
 * XElement, and handed to the subclass.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using DependDB.BuildProcessor.Base.ReportGenerators;
using DependDB.Util;

namespace DependDB.BuildProcessor.Base.Converters
{
    public abstract class XElementConverter : IConverter
    {
        protected abstract object Convert(XElement xElement);

        public object Convert(object value)
        {
            return Convert(MakeXElement((XmlElement)value));
        }

        private XElement MakeXElement(XmlElement element)
        {
            // Reparsing the outer XML builds a separate tree, so the subclass never touches the
            // source DOM.
            return XElement.Parse(element.OuterXml);
        }
    }
}
