/*
 * Extends the entity repository with the database queries behind the service: dependency type and
 * category lookups, forward and backward dependency searches, and project information per
 * assembly.
 */
using System.Collections.Generic;
using DependDB.Database.Entities;
using DependDB.Database.Repositories;

namespace DependDB.WebService.Interfaces
{
	public interface IWebserviceEntityRepository : IEntityRepository
	{
		IEnumerable<DependencyTypeEntity> GetDependencyTypesToTraverseIndirectly();
		IEnumerable<DependencyTypeEntity> GetDependencyTypesToTraverseIndirectlyAndInBothDirections();

		IEnumerable<DependencyCategoryEntity> GetDependencyCategoriesForSummary();

		/// <summary>
		/// includeMembersInSearch decides whether the listed members are searched along with the
		/// type.
		/// </summary>
		IEnumerable<DependencyEntity> GetForwardDependencies(TypeIdentifier typeIdentifier, IEnumerable<MemberIdentifier> memberIdentifiers, bool includeMembersInSearch);
		IEnumerable<DependencyEntity> GetBackwardDependencies(TypeIdentifier typeIdentifier, IEnumerable<MemberIdentifier> memberIdentifiers, bool includeMembersInSearch);

		/// <summary>
		/// These overloads start from already loaded dependency entities rather than a type and
		/// member list.
		/// </summary>
		IEnumerable<DependencyEntity> GetForwardDependencies(IEnumerable<DependencyEntity> dependencies);
		IEnumerable<DependencyEntity> GetBackwardDependencies(IEnumerable<DependencyEntity> dependencies);

		/// <summary>
		/// The result is keyed by assembly id; it takes two separate id sets.
		/// </summary>
		IDictionary<long, IEnumerable<ProjectInfoEntity>> GetProjectInfosForAssemblies(IEnumerable<long> queryAssemblyIds, IEnumerable<long> otherAssemblyIds);

		bool CheckIfAssemblyOfTypeHasUnclaimedReferencedVersions(TypeIdentifier typeIdentifier);
	}
}
