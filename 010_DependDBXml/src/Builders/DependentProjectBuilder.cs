/*
 * Accumulates one dependent project's data: a set of branch names and per-category counts keyed by
 * category name. Branches arrive as comma-separated strings and leave joined by commas in ToXml.
 * Counts are added through AddDirect and AddIndirect onto a CategoryCount created here for each
 * category. The project name and unclaimed flag are fixed at construction.
 */
namespace DependDB.Xml.Builders
{
    using System.Collections.Generic;
    using System.Linq;
    using DependDB.Util;
    using Summary;

    public class DependentProjectBuilder : IXmlBuilder<DependentProject>
    {
        public string ProjectName { get; private set; }
        public bool IsUnclaimed { get; private set; }
        public IEnumerable<string> BranchNames
        {
            get { return _branchNames; }
        }
        public IEnumerable<CategoryCount> CategoryCounts
        {
            get { return _categoryCounts.Values; }
        }

        private readonly HashSet<string> _branchNames = new HashSet<string>();
        /// <summary>
        /// Holds CategoryCount objects created by this builder; incoming CategoryCount objects are
        /// only read, never changed.
        /// </summary>
        private readonly Dictionary<string, CategoryCount> _categoryCounts = new Dictionary<string, CategoryCount>();

        public DependentProjectBuilder(string projectName, bool isUnclaimed)
        {
            ProjectName = projectName;
            IsUnclaimed = isUnclaimed;
        }

        public DependentProjectBuilder(DependentProject project)
        {
            ProjectName = project.projectName;
            IsUnclaimed = project.isUnclaimed;
            // For example, "main,dev" becomes the branches main and dev.
            AddBranches(project.branches.Split(','));
            AddCategoryCounts(project.CategoryCounts);
        }

        public DependentProjectBuilder AddCategoryCount(CategoryCount categoryCount)
        {
            if (!_categoryCounts.ContainsKey(categoryCount.category))
            {
                // A new entry carries only the category name; the counts below are then added onto
                // it.
                _categoryCounts.Add(categoryCount.category, new CategoryCount {category = categoryCount.category});
            }

            // Only positive values are passed on. A zero or negative count changes no total, but
            // the category still gets an entry.
            if (categoryCount.direct > 0)
            {
                _categoryCounts[categoryCount.category].AddDirect(categoryCount.direct);
            }

            if (categoryCount.indirect > 0)
            {
                _categoryCounts[categoryCount.category].AddIndirect(categoryCount.indirect);
            }

            return this;
        }

        public DependentProjectBuilder AddCategoryCounts(IEnumerable<CategoryCount> categoryCounts)
        {
            foreach (CategoryCount categoryCount in categoryCounts)
                AddCategoryCount(categoryCount);

            return this;
        }

        public DependentProjectBuilder AddBranch(string branchName)
        {
            // HashSet.Add already ignores duplicates, so re-adding a known branch has no effect.
            if (!_branchNames.Contains(branchName))
            {
                _branchNames.Add(branchName);
            }

            return this;
        }

        public DependentProjectBuilder AddBranches(IEnumerable<string> branchNames)
        {
            foreach (string branchName in branchNames)
                AddBranch(branchName);

            return this;
        }

        public DependentProject ToXml()
        {
            return new DependentProject
                {
                    projectName = ProjectName,
                    branches = BranchNames.SafeAggregate((a, b) => a + "," + b, ""),
                    CategoryCounts = CategoryCounts.ToArray(),
                    isUnclaimed = IsUnclaimed
                };
        }
    }
}
