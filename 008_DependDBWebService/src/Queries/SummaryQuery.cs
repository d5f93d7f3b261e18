/*
 * Builds a dependency summary document from a recursive search in both directions, without
 * members, that the base query runs. Initialize loads the summary categories into the builder and
 * into a dictionary keyed by name. ProcessDirect and ProcessIndirect only collect dependencies
 * into four lists. ModifyResults carries base parts down each indirect chain. Finish resolves
 * every assembly touched to its projects and emits one entry per element. CreateDependentProject
 * reads the dictionary that Initialize fills, so category counts appear only once Initialize has
 * run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DependDB.Database.Entities;
using DependDB.Util;
using DependDB.WebService.Interfaces;
using DependDB.Xml;
using DependDB.Xml.Builders;
using DependDB.Xml.Summary;

namespace DependDB.WebService.Queries
{
    public class SummaryQuery : QueryBase<DependencySummary, DependencySummaryBuilder>
    {
        /// <summary>
        /// Category name to its summary flags; a category missing here gets no count in
        /// CreateDependentProject.
        /// </summary>
        IDictionary<string, CalculationCategory> _calculationCategories = new Dictionary<string, CalculationCategory>();
        /// <summary>
        /// These four lists are read only in Finish, which turns each dependency into summary
        /// entries.
        /// </summary>
        readonly List<DependencyEntity> _directForwardDependencies = new List<DependencyEntity>();
        readonly List<DependencyEntity> _directBackwardDependencies = new List<DependencyEntity>();
        readonly List<DependencyEntity> _indirectForwardDependencies = new List<DependencyEntity>();
        readonly List<DependencyEntity> _indirectBackwardDependencies = new List<DependencyEntity>();

        public SummaryQuery(IWebserviceEntityRepository repo) : base(repo) { }

        protected override DependencySummaryBuilder Initialize()
        {
            var builder = base.Initialize();
            // ToArray makes the builder and the dictionary share the same category instances.
            var categories = Repository.GetDependencyCategoriesForSummary().Select(t => new CalculationCategory
                                                                                      {
                                                                                          name = t.Id,
                                                                                          includesDirect = t.ShowDirectCountInSummary,
                                                                                          includesIndirect = t.ShowIndirectCountInSummary
                                                                                      }).ToArray();
            // ToDictionary throws if two categories share an Id.
            _calculationCategories = categories.ToDictionary(c => c.name);
            builder.AddCalculationCategories(categories);
            return builder;
        }

        protected override bool SearchRecursively
        {
            get { return true; }
        }

        protected override bool SearchInBothDirections
        {
            get { return true; }
        }

        protected override bool IncludeMembersInSearch
        {
            get { return false; }
        }

        protected override DependencySummaryBuilder ProcessDirect(DirectDependencyQueryState state)
        {
            // Collection only; the builder is passed back unchanged, and all output is produced in
            // Finish.
            _directForwardDependencies.AddRange(state.ForwardDependencies);
            _directBackwardDependencies.AddRange(state.BackwardDependencies);
            return state.Data;
        }

        protected override DependencySummaryBuilder ProcessIndirect(IndirectDependencyQueryState state)
        {
            _indirectForwardDependencies.AddRange(state.ForwardDependencies);
            _indirectBackwardDependencies.AddRange(state.BackwardDependencies);
            return state.Data;
        }

        protected override DependencySummary Finish(DependencySummaryBuilder builder)
        {
            // Assemblies on the referenced side of direct forward dependencies and on the
            // dependent side of direct backward ones.
            AssemblyEntity[] directAssemblies = _directForwardDependencies.Select(d => d.ReferencedPart.Assembly)
                .Union(_directBackwardDependencies.Select(d => d.DependentPart.Assembly)).Distinct().ToArray();
            // The opposite side of each direct dependency plus both sides of each indirect one;
            // both id sets go to one repository call whose result is indexed by assembly id below.
            AssemblyEntity[] indirectAssemblies = _directForwardDependencies.Select(d => d.DependentPart.Assembly)
                .Union(_directBackwardDependencies.Select(d => d.ReferencedPart.Assembly))
                .Union(_indirectForwardDependencies.Select(d => d.DependentPart.Assembly))
                .Union(_indirectForwardDependencies.Select(d => d.ReferencedPart.Assembly))
                .Union(_indirectBackwardDependencies.Select(d => d.DependentPart.Assembly))
                .Union(_indirectBackwardDependencies.Select(d => d.ReferencedPart.Assembly)).Distinct().ToArray();
            var assemblyProjects = Repository.GetProjectInfosForAssemblies(directAssemblies.Select(a => a.Id).Distinct(), indirectAssemblies.Select(a => a.Id).Distinct());
            // Holds an assembly id once for each of its projects whose project or branch is the
            // literal "Unclaimed assemblies"; duplicates are harmless because only Contains is
            // used.
            var unclaimedAssemblyIds = new List<long>();
            foreach (var assemblyProjectPair in assemblyProjects)
            {
                long assemblyId = assemblyProjectPair.Key;
                IEnumerable<ProjectInfoEntity> projects = assemblyProjectPair.Value;
                foreach (var projectInfo in projects)
                {
                    if (projectInfo.Project == "Unclaimed assemblies" || projectInfo.Branch == "Unclaimed assemblies")
                    {
                        unclaimedAssemblyIds.Add(assemblyId);
                    }
                }
            }
            // One entry per direct forward dependency, keyed on the referenced part and listing
            // the latest-in-branch projects of the dependent assembly; the indexer throws if that
            // assembly id has no entry.
            foreach (var dependency in _directForwardDependencies)
            {
                var element = DatabaseToXmlHelper.CreateElement(dependency.ReferencedPart);
                // The unclaimed flag always tests the referenced part's assembly, in this loop and
                // the three below.
                var projects = from p in assemblyProjects[dependency.DependentPart.Assembly.Id]
                               where p.IsLatestInBranch
                               select CreateDependentProject(dependency, p, unclaimedAssemblyIds.Contains(dependency.ReferencedPart.AssemblyId), true);
                builder.AddDependenciesForElement(new DependenciesForElementBuilder(element).AddDependentProjects(projects).ToXml());
            }
            foreach (var dependency in _indirectForwardDependencies)
            {
                // An indirect dependency yields one entry per base part, and every entry gets the
                // same projects query, which is evaluated again each time it is enumerated.
                var elements = dependency.BaseParts.Select(DatabaseToXmlHelper.CreateElement);
                var projects = from p in assemblyProjects[dependency.DependentPart.Assembly.Id]
                               where p.IsLatestInBranch
                               select CreateDependentProject(dependency, p, unclaimedAssemblyIds.Contains(dependency.ReferencedPart.AssemblyId), false);
                foreach (var element in elements)
                {
                    builder.AddDependenciesForElement(new DependenciesForElementBuilder(element).AddDependentProjects(projects).ToXml());
                }
            }
            foreach (var dependency in _directBackwardDependencies)
            {
                // Mirror of the forward case: the entry is keyed on the dependent part, and
                // projects come from the referenced assembly.
                var element = DatabaseToXmlHelper.CreateElement(dependency.DependentPart);
                var projects = from p in assemblyProjects[dependency.ReferencedPart.Assembly.Id]
                               where p.IsLatestInBranch
                               select CreateDependentProject(dependency, p, unclaimedAssemblyIds.Contains(dependency.ReferencedPart.AssemblyId), true);
                builder.AddDependenciesForElement(new DependenciesForElementBuilder(element).AddDependentProjects(projects).ToXml());
            }
            foreach (var dependency in _indirectBackwardDependencies)
            {
                var elements = dependency.BaseParts.Select(DatabaseToXmlHelper.CreateElement);
                var projects = from p in assemblyProjects[dependency.ReferencedPart.Assembly.Id]
                               where p.IsLatestInBranch
                               select CreateDependentProject(dependency, p, unclaimedAssemblyIds.Contains(dependency.ReferencedPart.AssemblyId), false);
                foreach (var element in elements)
                {
                    builder.AddDependenciesForElement(new DependenciesForElementBuilder(element).AddDependentProjects(projects).ToXml());
                }
            }
            return builder.ToXml();
        }

        /// <summary>
        /// For each dependency in result, finds parent dependencies that continue its chain through
        /// a category allowing indirect traversal, and copies their base parts into it.
        /// </summary>
        protected override void ModifyResults(IEnumerable<DependencyEntity> result, IEnumerable<DependencyEntity> parentResult, bool forward)
        {
            foreach (var d in result)
            {
                IEnumerable<DependencyEntity> continuing;
                if (forward)
                {
                    // Forward example: if d references part 7 and a parent dependency has
                    // dependent part 7 with BaseParts {p1, p2}, d gains p1 and p2.
                    continuing = parentResult.Where(d2 => d2.DependentPartId == d.ReferencedPartId && d2.DependencyType.DependencyCategory.TraverseIndirectDependencies);
                }
                else
                {
                    // Backward chains match the other way round, on the parent's referenced part
                    // against d's dependent part.
                    continuing = parentResult.Where(d2 => d2.ReferencedPartId == d.DependentPartId && d2.DependencyType.DependencyCategory.TraverseIndirectDependencies);
                }
                // Distinct removes parts shared by several continuing parents before they are
                // added.
                var parts = (from d2 in continuing
                             from p in d2.BaseParts
                             select p).Distinct().ToArray();
                foreach (var p in parts)
                {
                    d.BaseParts.Add(p);
                }
            }
        }

        /// <summary>
        /// Builds one project entry with its branch; known categories add a count of 1 in the
        /// direct or indirect slot.
        /// </summary>
        DependentProject CreateDependentProject(DependencyEntity dependency, ProjectInfoEntity project, bool isUnclaimed, bool isDirect)
        {
            // The null checks fail before any builder is created.
            ArgumentUtility.CheckNotNull("dependency", dependency);
            ArgumentUtility.CheckNotNull("project", project);
            var dependentProjectBuilder = new DependentProjectBuilder(project.Project, isUnclaimed).AddBranch(project.Branch);
            if (_calculationCategories.ContainsKey(dependency.DependencyType.Category))
            {
                var category = _calculationCategories[dependency.DependencyType.Category];
                var categoryCount = new CategoryCount
                                    {
                                        category = dependency.DependencyType.Category
                                    };
                // With includesDirect true and includesIndirect false, a call with isDirect false
                // adds a CategoryCount with neither slot set.
                if (isDirect && category.includesDirect)
                {
                    categoryCount.direct = 1;
                }
                if (!isDirect && category.includesIndirect)
                {
                    categoryCount.indirect = 1;
                }
                dependentProjectBuilder.AddCategoryCount(categoryCount);
            }
            return dependentProjectBuilder.ToXml();
        }
    }
}
