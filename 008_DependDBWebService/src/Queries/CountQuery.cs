/*
 * Builds per-element counts of distinct projects and dependencies around a type, for a recursive,
 * two-way search that includes members. Execute stores the caps, the type and the unclaimed flag,
 * then runs the generic query with no members given. ProcessDirect and ProcessIndirect fill the
 * same DependencyCountBuilder and share an assembly-to-project lookup: the direct step replaces
 * it, and the indirect step adds only assemblies not yet cached. ModifyResults carries base parts
 * down from parent dependencies, and Finish copies the unclaimed flag onto every counted element.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DependDB.Database.Entities;
using DependDB.Util;
using DependDB.WebService.Interfaces;
using DependDB.Xml;
using DependDB.Xml.Builders;
using DependDB.Xml.Count;
using DependDB.Xml.Util;

namespace DependDB.WebService.Queries
{
	public class CountQuery : QueryBase<DependencyCount, DependencyCountBuilder>
	{
		private TypeIdentifier _typeIdentifier;

		private int _projectCap = CountQueryConfiguration.Settings.AbortProjectCountAt;
		private int _dependencyCap = CountQueryConfiguration.Settings.AbortDependencyCountAt;

		/// <summary>
		/// Maps assembly id to the projects built from it. ProcessIndirect indexes it directly, so
		/// every assembly it reads must already have been fetched into it.
		/// </summary>
		private IDictionary<long, IEnumerable<ProjectInfoEntity>> _assemblyToProjectDictionary = new Dictionary<long, IEnumerable<ProjectInfoEntity>>();

		public CountQuery(IWebserviceEntityRepository repo) : base(repo)
		{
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
			get { return true; }
		}

		protected int ProjectCap
		{
			get { return _projectCap; }
			// Callers can only lower the cap. With a configured limit of 500, a request for 1000
			// stores 500 and a request for 50 stores 50.
			set { _projectCap = System.Math.Min(value, CountQueryConfiguration.Settings.AbortProjectCountAt); }
		}

		protected int DependencyCap
		{
			get { return _dependencyCap; }
			set { _dependencyCap = System.Math.Min(value, CountQueryConfiguration.Settings.AbortDependencyCountAt); }
		}

		public bool IsUnclaimed { get; private set; }

		public new DependencyCount Execute(TypeIdentifier typeIdentifier, int projectCap, int dependencyCap)
		{
			ProjectCap = projectCap;
			DependencyCap = dependencyCap;
			_typeIdentifier = typeIdentifier;
			// Read once before the search so that Finish can copy it onto each result element.
			IsUnclaimed = Repository.CheckIfAssemblyOfTypeHasUnclaimedReferencedVersions(typeIdentifier);
			// The cast selects the member-identifier overload of Execute, here with no members
			// given.
			return Execute(typeIdentifier, (IEnumerable<MemberIdentifier>)null);
		}

		protected override DependencyCountBuilder ProcessDirect(DirectDependencyQueryState state)
		{
			// Precache projects for assemblies referenced
			_assemblyToProjectDictionary = Repository.GetProjectInfosForAssemblies(state.ForwardDependencies.Select(d => d.DependentPart.AssemblyId).Concat(state.BackwardDependencies.Select(d => d.ReferencedPart.AssemblyId)).Distinct(), Enumerable.Empty<long>());


			// Forward dependencies are grouped by the element of the part they reference.
			// CreateElement returns one cached Element per assembly, type and member, so parts
			// with the same names land in one group.
			foreach (var dependencyGroup in state.ForwardDependencies.GroupBy(d => DatabaseToXmlHelper.CreateElement(d.ReferencedPart)))
			{
				var key = dependencyGroup.Key;
				var group = dependencyGroup;
				// Projects come from the dependent side's assembly. Only the latest project in
				// each branch is kept, and duplicates are removed before adding.
				var projects = dependencyGroup.SelectMany(d => _assemblyToProjectDictionary[d.DependentPart.AssemblyId]).Where(p => p.IsLatestInBranch).Select(p => new CountsForElementBuilder.ProjectIdentifier(p.Project)).Distinct();
				state.Data.AddProjectsForElement(key, projects);
				state.Data.AddDependenciesForElement(key, group.Select(CreateDependencyIdentifier));
			}

			// Mirrors the forward loop: dependencies are keyed by the dependent part, and projects
			// come from the referenced side's assembly.
			foreach (var dependencyGroup in state.BackwardDependencies.GroupBy(d => DatabaseToXmlHelper.CreateElement(d.DependentPart)))
			{
				var key = dependencyGroup.Key;
				var group = dependencyGroup;
				var projects = dependencyGroup.SelectMany(d => _assemblyToProjectDictionary[d.ReferencedPart.AssemblyId]).Where(p => p.IsLatestInBranch).Select(p => new CountsForElementBuilder.ProjectIdentifier(p.Project)).Distinct();
				state.Data.AddProjectsForElement(key, projects);
				state.Data.AddDependenciesForElement(key, group.Select(CreateDependencyIdentifier));
			}

			return state.Data;
		}

		protected override DependencyCount Finish(DependencyCountBuilder builder)
		{
			var countResult = builder.ToXml();
			foreach (var countsForElement in countResult.CountsForElement)
			{
				countsForElement.isUnclaimed = IsUnclaimed;
			}
			return countResult;
		}

		protected override void ModifyResults(IEnumerable<DependencyEntity> result, IEnumerable<DependencyEntity> parentResult, bool forward)
		{
			// Each iteration appends only to its own d.BaseParts and reads parentResult without
			// changing it.
			Parallel.ForEach(result, d =>
			{
				// Going forward, a parent links to d when the parent's dependent part is d's
				// referenced part. Going backward, it links when the parent's referenced part is
				// d's dependent part. Parents whose category forbids indirect traversal add
				// nothing.
				var dependencies = (forward
				                    	? parentResult.Where(
				                    		d2 =>
				                    		d2.DependentPartId == d.ReferencedPartId && d2.DependencyType.DependencyCategory.TraverseIndirectDependencies)
				                    	: parentResult.Where(
				                    		d2 =>
				                    		d2.ReferencedPartId == d.DependentPartId && d2.DependencyType.DependencyCategory.TraverseIndirectDependencies));
				var baseParts = dependencies.SelectMany(d2 => d2.BaseParts).Distinct();
				// Lets d be counted against every base part its chain reached; ProcessIndirect
				// turns these into elements.
				d.BaseParts.AddRange(baseParts);
			});
			
		}

		private CountsForElementBuilder.DependencyIdentifier CreateDependencyIdentifier(DependencyEntity dependencyEntity)
		{
			return new CountsForElementBuilder.DependencyIdentifier(dependencyEntity.ReferencedPartId,
			                                                        dependencyEntity.DependentPartId,
			                                                        dependencyEntity.DependencyTypeId);
		}

		protected override DependencyCountBuilder ProcessIndirect(IndirectDependencyQueryState state)
		{
			// Precache projects for assemblies referenced
			_assemblyToProjectDictionary.AddRange(
				Repository.GetProjectInfosForAssemblies(Enumerable.Empty<long>(), state.ForwardDependencies.Select(d => d.DependentPart.AssemblyId).Concat(state.BackwardDependencies.Select(d => d.ReferencedPart.AssemblyId)).Distinct().Except(_assemblyToProjectDictionary.Keys)));

			foreach (var dependency in state.ForwardDependencies)
			{
				// Indirect dependencies are counted against their base parts rather than their own
				// endpoints, one element per base part.
				var elements = dependency.BaseParts.Select(DatabaseToXmlHelper.CreateElement);
				var projects = _assemblyToProjectDictionary[dependency.DependentPart.Assembly.Id].Where(p => p.IsLatestInBranch).Select(i => new CountsForElementBuilder.ProjectIdentifier(i.Project)).ToArray();
				var dependencyIdentifier = CreateDependencyIdentifier(dependency);
				foreach (var element in elements)
				{
					state.Data.AddProjectsForElement(element, projects);
					state.Data.AddDependenciesForElement(element, new[] { dependencyIdentifier });

					// Traversal past this dependency stops only once an element reaches both caps.
					// For example, with caps of 10 and 20, an element at 12 projects and 15
					// dependencies keeps the search going.
					if (state.Data[element].ProjectCount >= ProjectCap
						&& state.Data[element].DependencyCount >= DependencyCap)
					{
						state.DontTraverseForwardDependencyFurther(dependency);
					}
				}
			}

			foreach (var dependency in state.BackwardDependencies)
			{
				var elements = dependency.BaseParts.Select(DatabaseToXmlHelper.CreateElement);
				// Same as the forward loop, but projects come from the referenced side's assembly
				// and backward traversal is the one pruned.
				var projects = _assemblyToProjectDictionary[dependency.ReferencedPart.AssemblyId].Where(p => p.IsLatestInBranch).Select(i => new CountsForElementBuilder.ProjectIdentifier(i.Project)).ToArray();
				var dependencyIdentifier = CreateDependencyIdentifier(dependency);
				foreach (var element in elements)
				{
					state.Data.AddProjectsForElement(element, projects);
					state.Data.AddDependenciesForElement(element, new[] { dependencyIdentifier });

					if (state.Data[element].ProjectCount >= ProjectCap
						&& state.Data[element].DependencyCount >= DependencyCap)
					{
						state.DontTraverseBackwardDependencyFurther(dependency);
					}
				}
			}

			return state.Data;
		}
	}
}
