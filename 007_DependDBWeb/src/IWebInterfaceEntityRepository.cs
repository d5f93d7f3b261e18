/*
 * Extends the mapping repository with operations for the web interface. It lists projects,
 * branches, versions and assemblies, and checks whether projects, branches and versions may be
 * deleted. It performs deletions and reports database size, server identity and row counts.
 */
using System.Collections.Generic;
using System.Web;
using DependDB.Database.Entities;
using DependDB.Database;
using AutoMapper;
using DependDB.Database.Repositories;
using DependDB.Web.Models;

namespace DependDB.Web
{
    public interface IWebInterfaceEntityRepository : IMappingRepository
    {
        #region Interface-Spezific Operations

        IEnumerable<AssemblyViewModel> FindUnclaimedAssemblies();

        IEnumerable<ProjectViewModel> GetAllProjects();

        IEnumerable<ProjectBranchViewModel> GetBranchesForProject(int projectId);

        IEnumerable<ProjectVersionViewModel> GetVersionForBranch(int branchId);

        IEnumerable<AssemblyViewModel> GetAssembliesForProjectVersion(int versionId);

        bool CanDeleteProject(int projectId);

        bool CanDeleteBranch(int branchId);

        bool CanRequestProjectVersionDeletion(int versionId);

        void DeleteProject(ProjectViewModel project);

        void DeleteBranch(ProjectBranchViewModel branch);

        IEnumerable<SizeStatisticsViewModel> GetSizeStatistics();

        DatabaseInfoViewModel GetDatabaseInfo();

        /// <summary>
        /// Takes a model whose ProjectId, BranchId and VersionId are already set and returns it
        /// with its counts and selection lists filled in.
        /// </summary>
        RowCountInfoViewModel FillRowCountInfo(RowCountInfoViewModel rowCountInfo);

        void UpdateRelevancy();

        void UpdateCleanup();

        #endregion
    }
}
