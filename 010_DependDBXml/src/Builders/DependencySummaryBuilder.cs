/*
 * Merges DependenciesForElement entries into one DependencySummary. It keeps one
 * DependenciesForElementBuilder per Element and a set of CalculationCategory values. When an
 * element is seen again, its dependent projects are merged into the existing builder, which folds
 * projects by name. ToXml renders each element builder and the category set into arrays.
 */
namespace DependDB.Xml.Builders
{
    using System.Collections.Generic;
    using System.Linq;
    using Summary;

    public class DependencySummaryBuilder : IXmlBuilder<DependencySummary>
    {
        public IEnumerable<DependenciesForElement> DependenciesForElement
        {
            // Lazy: each read rebuilds every element's DependenciesForElement through ToXml.
            get { return _dependenciesForElement.Values.Select(b => b.ToXml()); }
        }

        public IEnumerable<CalculationCategory> CalculationCategories
        {
            get { return _calculationCategories; }
        }

        /// <summary>
        /// Keyed by the Element object itself, so whether two entries merge depends on Element's
        /// Equals and GetHashCode.
        /// </summary>
        private readonly Dictionary<Element, DependenciesForElementBuilder> _dependenciesForElement =
            new Dictionary<Element, DependenciesForElementBuilder>();

        /// <summary>
        /// Duplicate removal relies on CalculationCategory's Equals and GetHashCode. Adding an
        /// equal category again has no effect.
        /// </summary>
        private readonly HashSet<CalculationCategory> _calculationCategories = new HashSet<CalculationCategory>();

        public DependencySummary ToXml()
        {
            return new DependencySummary
                {
                    DependenciesForElement = DependenciesForElement.ToArray(),
                    CalculationCategories = CalculationCategories.ToArray()
                };
        }

        public DependencySummaryBuilder AddDependenciesForElement(DependenciesForElement dependenciesForElement)
        {
            // The first entry for an Element is copied through the builder's copy constructor.
            // Later entries add their projects one at a time, so repeated project names merge
            // instead of throwing.
            if (_dependenciesForElement.ContainsKey(dependenciesForElement.Element))
                _dependenciesForElement[dependenciesForElement.Element].AddDependentProjects(
                    dependenciesForElement.DependentProjects);
            else
                _dependenciesForElement.Add(dependenciesForElement.Element,
                                            new DependenciesForElementBuilder(dependenciesForElement));

            return this;
        }

        public DependencySummaryBuilder AddDependenciesForElements(
            IEnumerable<DependenciesForElement> dependenciesForElements)
        {
            foreach (DependenciesForElement dependenciesForElement in dependenciesForElements)
                AddDependenciesForElement(dependenciesForElement);

            return this;
        }

        /// <summary>
        /// Returns this even when the category was already present.
        /// </summary>
        public DependencySummaryBuilder AddCalculationCategory(CalculationCategory category)
        {
            _calculationCategories.Add(category);

            return this;
        }

        public DependencySummaryBuilder AddCalculationCategories(IEnumerable<CalculationCategory> categories)
        {
            foreach (CalculationCategory category in categories)
                AddCalculationCategory(category);

            return this;
        }
    }
}
