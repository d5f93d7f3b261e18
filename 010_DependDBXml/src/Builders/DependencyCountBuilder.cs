/*
 * Gathers project and dependency counts for each Element across many calls and emits them as one
 * DependencyCount. Each Element, judged by its own equality, gets a single CountsForElementBuilder
 * created on first use, and later calls for that Element add to the same builder.
 */
using System.Collections.Generic;
using System.Linq;
using DependDB.Xml.Count;
using DependDB.Xml.Util;

namespace DependDB.Xml.Builders
{
    public class DependencyCountBuilder : IXmlBuilder<DependencyCount>
    {
        public IEnumerable<CountsForElement>  DependenciesForElement
        {
            // Builds a fresh CountsForElement for each element on every enumeration, in the
            // dictionary's enumeration order.
            get { return _elementCounts.Values.Select(b => b.ToXml()); }
        }


        private readonly IDictionary<Element, CountsForElementBuilder> _elementCounts = new Dictionary<Element, CountsForElementBuilder>();

        public DependencyCountBuilder AddDependenciesForElement(Element element, IEnumerable<CountsForElementBuilder.DependencyIdentifier> dependencies )
        {
            if (_elementCounts.ContainsKey(element))
            {
                _elementCounts[element].AddDependencies(dependencies);
            } else
            {
                _elementCounts.Add(element, new CountsForElementBuilder(element).AddDependencies(dependencies));
            }
            return this;
        }


        public DependencyCountBuilder AddProjectsForElement(Element element, IEnumerable<CountsForElementBuilder.ProjectIdentifier> projects)
        {
            if (_elementCounts.ContainsKey(element))
            {
                _elementCounts[element].AddProjects(projects);
            }
            else
            {
                _elementCounts.Add(element, new CountsForElementBuilder(element).AddProjects(projects));
            }
            return this;
        }

        /// <summary>
        /// Reading an unknown element inserts an empty builder. Even a mere lookup therefore makes
        /// that element appear in ToXml, with counts of 0.
        /// </summary>
        public IElementCounts this[Element element]
        {
            get
            {
                if (!_elementCounts.ContainsKey(element))
                {
                    _elementCounts.Add(element, new CountsForElementBuilder(element));
                }
                return _elementCounts[element];
            }
        }

        public DependencyCount ToXml()
        {
            // ToArray fixes the counts as they stand at this call.
            return new DependencyCount() { CountsForElement = DependenciesForElement.ToArray() };
        }
    }
}
