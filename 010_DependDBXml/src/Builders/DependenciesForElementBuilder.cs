/*
 * Folds DependentProject records for one Element into a single DependenciesForElement, keyed by
 * project name so that repeated projects merge into one entry. Each project is held as a
 * DependentProjectBuilder, which unions branch names and adds category counts. ToXml turns each
 * builder back into a DependentProject and packs them into the result. The Add methods return the
 * builder so that calls can chain.
 */
namespace DependDB.Xml.Builders
{
    using System.Collections.Generic;
    using System.Linq;
    using Summary;

    public class DependenciesForElementBuilder : IXmlBuilder<DependenciesForElement>
    {
        public Element Element { get; private set; }
        public IEnumerable<DependentProject> DependentProjects
        {
            // Evaluated lazily: each enumeration calls ToXml on every builder again and yields new
            // DependentProject objects.
            get { return _dependentProjects.Values.Select(b => b.ToXml()); }
        }

        /// <summary>
        /// Keyed by projectName. The copy constructor replaces this dictionary with one built by
        /// ToDictionary, which throws if the source lists the same project name twice.
        /// </summary>
        private readonly Dictionary<string, DependentProjectBuilder> _dependentProjects =
            new Dictionary<string, DependentProjectBuilder>();

        public DependenciesForElementBuilder(Element element)
        {
            Element = element;
        }

        public DependenciesForElementBuilder(DependenciesForElement dependenciesForElement)
        {
            Element = dependenciesForElement.Element;
            // Each incoming project goes through DependentProjectBuilder's copy constructor, which
            // splits its branch string and copies its counts.
            _dependentProjects = dependenciesForElement.DependentProjects
                .Select(p => new DependentProjectBuilder(p))
                .ToDictionary(b => b.ProjectName);
        }

        public DependenciesForElement ToXml()
        {
            return new DependenciesForElement
                {
                    Element = Element,
                    DependentProjects = DependentProjects.ToArray()
                };
        }

        public DependenciesForElementBuilder AddDependentProject(DependentProject project)
        {
            // For a project already present, the incoming branches are split on commas and merged,
            // and its counts are added in. The IsUnclaimed flag of the first record is kept. For
            // example, existing "main" plus incoming "main,dev" gives the branches main and dev.
            if (_dependentProjects.ContainsKey(project.projectName))
            {
                _dependentProjects[project.projectName].AddBranches(project.branches.Split(','));
                _dependentProjects[project.projectName].AddCategoryCounts(project.CategoryCounts);
            }
            else
            {
                _dependentProjects.Add(project.projectName, new DependentProjectBuilder(project));
            }

            return this;
        }

        public DependenciesForElementBuilder AddDependentProjects(IEnumerable<DependentProject> projects)
        {
            foreach (DependentProject project in projects)
                AddDependentProject(project);

            return this;
        }
    }
}
