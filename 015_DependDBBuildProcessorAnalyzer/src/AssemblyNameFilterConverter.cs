/*
 * Turns a tracked reference filter XML element into an AssemblyNameFilter by putting the filter
 * attribute of each Include child into one list and of each Exclude child into another. Any other
 * child, or an Include or Exclude without a filter attribute, stops conversion with a
 * ConverterException.
 */
#region using
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using DependDB.BuildProcessor.Base.Converters;
using DependDB.Util;

#endregion

namespace DependDB.BuildProcessor.Analyzer
{
    /// <summary>
    /// The converter class for DependDB project level tracked reference filter definition XML.
    /// </summary>
    class AssemblyNameFilterConverter : XElementConverter
    {
        #region Overrides of XElementConverter
        /// <summary>
        /// Only child elements are read, in document order. An element with no children yields a
        /// filter built from two empty lists.
        /// </summary>
        protected override object Convert(XElement xElement)
        {
            var includeFilters = new List<string>();
            var excludeFilters = new List<string>();
            foreach (var element in xElement.Elements())
            {
                // Matching on LocalName ignores namespaces but is case-sensitive, so "include"
                // falls through to the default case.
                switch (element.Name.LocalName)
                {
                    case "Include":
                        var includeFilterAttribute = element.Attribute("filter");
                        if (includeFilterAttribute == null)
                            throw new ConverterException("Missing attribute 'filter'!");
                        // Values are added as given, so duplicates and empty strings are kept.
                        includeFilters.Add(includeFilterAttribute.Value);
                        break;
                    case "Exclude":
                        var excludeFilterAttribute = element.Attribute("filter");
                        if (excludeFilterAttribute == null)
                            throw new ConverterException("Missing attribute 'filter'!");
                        excludeFilters.Add(excludeFilterAttribute.Value);
                        break;
                    default:
                        throw new ConverterException(string.Format("Invalid tracked reference filter! Node '{0}' was not expected.", element.Name.LocalName));
                }
            }
            return new AssemblyNameFilter(includeFilters, excludeFilters);
        }
        #endregion
    }
}
