/*
 * Counts the distinct projects and distinct dependencies seen for one Element, and turns the
 * totals into a CountsForElement. Callers feed identifiers through the chaining Add methods, as
 * often and in any order as they like. The two hash sets drop repeats using the nested identifier
 * types' value equality, so ToXml reports unique items, not calls.
 */
using System.Collections.Generic;
using DependDB.Xml.Count;
using DependDB.Xml.Util;

namespace DependDB.Xml.Builders
{
    public class CountsForElementBuilder : IXmlBuilder<CountsForElement>, IElementCounts
    {
        public Element Element { get; private set; }
        
        public int ProjectCount
        {
            get { return _projects.Count; }
        }

        /// <summary>
        /// Holds each project once by name. ProjectCount is the size of this set, so it grows only
        /// when a new name arrives.
        /// </summary>
        private readonly HashSet<ProjectIdentifier> _projects = new HashSet<ProjectIdentifier>();

        public int DependencyCount
        {
            get { return _dependencies.Count; }
        }

        private readonly HashSet<DependencyIdentifier> _dependencies = new HashSet<DependencyIdentifier>();

        public CountsForElementBuilder(Element element)
        {
            Element = element;
        }

        /// <summary>
        /// Adding the same name twice counts once: AddProjects of A and B, then of B again, leaves
        /// ProjectCount at 2. A null sequence throws when the foreach starts.
        /// </summary>
        public CountsForElementBuilder AddProjects(IEnumerable<ProjectIdentifier> projects)
        {
            foreach (var project in projects)
            {
                _projects.Add(project);
            }
            return this;
        }

        public CountsForElementBuilder AddDependencies(IEnumerable<DependencyIdentifier> dependencies)
        {
            foreach (var dependency in dependencies)
            {
                _dependencies.Add(dependency);
            }
            return this;
        }

        /// <summary>
        /// Reads both counts at call time, so later Add calls don't change a CountsForElement that
        /// was already built. isUnclaimed is not set and keeps its default false.
        /// </summary>
        public CountsForElement ToXml()
        {
            return new CountsForElement { Element = Element, projectCount = ProjectCount, dependencyCount = DependencyCount};
        }

        public class ProjectIdentifier
        {
            public string ProjectName { get; private set; }

            public ProjectIdentifier(string projectName)
            {
                ProjectName = projectName;
            }

            public override bool Equals(object obj)
            {
                if (!(obj is ProjectIdentifier))
                {
                    return false;
                }
                
                var identifier = (ProjectIdentifier)obj;
                return ProjectName == identifier.ProjectName;
            }

            public override int GetHashCode()
            {
                // ProjectName must be non-null here, or hashing throws when the identifier is
                // added to a set.
                return ProjectName.GetHashCode();
            }
        }

        public class DependencyIdentifier
        {
            public long ReferencedPartId { get; private set; }
            public long DependentPartId { get; private set; }
            public long DependencyTypeId { get; private set; }

            public DependencyIdentifier(long referencedPartId, long dependentPartid, long dependencyTypeId)
            {
                ReferencedPartId = referencedPartId;
                DependentPartId = dependentPartid;
                DependencyTypeId = dependencyTypeId;
            }

            public override bool Equals(object obj)
            {
                if (!(obj is DependencyIdentifier))
                {
                    return false;
                }

                var identifier = (DependencyIdentifier) obj;
                return ReferencedPartId == identifier.ReferencedPartId && DependentPartId == identifier.DependentPartId &&
                    DependencyTypeId == identifier.DependencyTypeId;
            }

            public override int GetHashCode()
            {
                // XOR ignores which id is which, so (1, 2, 3) and (2, 1, 3) both hash to 1^2^3 =
                // 0. Equals above still tells them apart, so both are counted.
                return ReferencedPartId.GetHashCode() ^ DependentPartId.GetHashCode() ^ DependencyTypeId.GetHashCode();
            }
        }
    }
}
