/*
 * Implements the web-interface queries as Dapper calls on the inherited Db connection, which map
 * result columns onto view model properties by name. Listing queries add per-row child counts
 * through grouped LEFT OUTER JOIN subqueries and get flags from database scalar functions.
 * Deletion, relevancy rebuild and cleanup are handed to stored procedures. FillRowCountInfo
 * combines these pieces: it reads counts from a table-valued function and then reuses the listing
 * methods to build selection lists, each headed by an "<All>" entry with Id 0.
 */
using AutoMapper;
using Dapper;
using DependDB.Database;
using DependDB.Database.Entities;
using DependDB.Database.Repositories;
using DependDB.Util;
using DependDB.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace DependDB.Web
{
    public class WebInterfaceEntityRepository : MappingRepository, IWebInterfaceEntityRepository
    {
        #region IWebInterfaceEntityRepository Members

        /// <summary>
        /// Returns the assemblies linked to the project version with ID 1, sorted by name.
        /// </summary>
        public IEnumerable<AssemblyViewModel> FindUnclaimedAssemblies()
        {
            var result = Db.Query<AssemblyViewModel>(@"SELECT a.*
            FROM 
              Assembly a
              INNER JOIN ProjectVersionAssembly pva ON pva.AssemblyID = a.ID
              WHERE pva.ProjectVersionID = 1
              ORDER BY a.Name");
            return result;
        }

        public IEnumerable<ProjectViewModel> GetAllProjects()
        {
            // A project with no branches has no row in the grouped subquery, so the LEFT OUTER
            // JOIN leaves its BranchCount NULL rather than 0.
            var result = Db.Query<ProjectViewModel>(@"SELECT p.*, i.Count as BranchCount, dbo.CanDeleteProject(p.ID) as CanBeDeleted
            FROM Project p
            LEFT OUTER JOIN (
	            SELECT b.ProjectId, COUNT(*) as Count
	            FROM ProjectBranch b
	            GROUP BY b.ProjectID
            ) i ON i.ProjectID = p.ID
            ORDER BY p.Name");
            return result;
        }

        public IEnumerable<ProjectBranchViewModel> GetBranchesForProject(int projectId)
        {
            // Only branches of the given project are returned, and each carries its version count,
            // which is NULL when it has none. The project id is bound as the @projectId parameter
            // through the anonymous object.
            var result = Db.Query<ProjectBranchViewModel>(@"SELECT b.*, i.Count as VersionCount, dbo.CanDeleteProjectBranch(b.ID) as CanBeDeleted
            FROM ProjectBranch b
            LEFT OUTER JOIN (
	            SELECT v.ProjectBranchId, COUNT(*) as Count
	            FROM ProjectVersion v
	            GROUP BY v.ProjectBranchID
            ) i ON i.ProjectBranchID = b.ID
            WHERE b.ProjectID = @projectId
            ORDER BY b.Name",
                new { projectId });
            return result;
        }

        public IEnumerable<ProjectVersionViewModel> GetVersionForBranch(int branchId)
        {
            // Versions are ordered by the Version column and counted by their linked assemblies.
            // CanRequestDeletion comes from a scalar function evaluated per row.
            var result = Db.Query<ProjectVersionViewModel>(@"SELECT v.*, i.Count as AssemblyCount, dbo.CanRequestProjectVersionDeletion(v.ID) as CanRequestDeletion
            FROM ProjectVersion v
            LEFT OUTER JOIN (
	            SELECT pva.ProjectVersionID, COUNT(*) as Count
	            FROM ProjectVersionAssembly pva
	            GROUP BY pva.ProjectVersionID
            ) i ON i.ProjectVersionID = v.ID
            WHERE v.ProjectBranchID = @branchId
            ORDER BY v.Version",
                new { branchId });

            return result;
        }

        public IEnumerable<AssemblyViewModel> GetAssembliesForProjectVersion(int versionId)
        {
            // The anonymous member is named projectVersion so that it matches the @projectVersion
            // placeholder rather than the method's parameter name.
            var result = Db.Query<AssemblyViewModel>(@"SELECT a.*
            FROM Assembly a 
            INNER JOIN ProjectVersionAssembly pva ON pva.AssemblyID = a.ID
            WHERE pva.ProjectVersionID = @projectVersion
            ORDER BY a.Name",
                new { projectVersion = versionId });
            return result;
        }

        public bool CanDeleteProject(int projectId)
        {
            // Single() throws unless exactly one row comes back. Selecting a scalar function with
            // no FROM clause yields one row.
            var result = Db
                .Query<bool>(
                    @"SELECT dbo.CanDeleteProject(@projectId)",
                    new
                    {
                        projectId
                    }).Single();

            return result;
        }

        public bool CanDeleteBranch(int branchId)
        {
            var result = Db
                .Query<bool>(
                    @"SELECT dbo.CanDeleteProjectBranch(@branchId)",
                    new
                    {
                        branchId
                    }).Single();

            return result;
        }

        public bool CanRequestProjectVersionDeletion(int versionId)
        {
            var result = Db
                .Query<bool>(
                    @"SELECT dbo.CanRequestProjectVersionDeletion(@versionId)",
                    new
                    {
                        versionId
                    }).Single();

            return result;
        }

        public void DeleteProject(ProjectViewModel project)
        {
            // The command text is the stored procedure name. Only the view model's Id is used, and
            // it is passed as the projectId parameter.
            Db
                .Execute(
                    @"DeleteProject",
                    new
                    {
                        projectId = project.Id
                    },
                    commandType: System.Data.CommandType.StoredProcedure);
        }

        public void DeleteBranch(ProjectBranchViewModel branch)
        {
            // Calls the DeleteProjectBranch procedure in the same way, sending only the branch's
            // Id.
            Db
                .Execute(
                    @"DeleteProjectBranch",
                    new
                    {
                        branchId = branch.Id
                    },
                    commandType: System.Data.CommandType.StoredProcedure);
        }

        public IEnumerable<SizeStatisticsViewModel> GetSizeStatistics()
        {
            // The table-valued function is read twice: once for per-table rows and once summed
            // into a single Total row. The constant sort column, 0 for the tables and 1 for the
            // total, places the total last.
            return Db
                .Query<SizeStatisticsViewModel>(
                    @"SELECT Name, Rows, Reserved, Data, IndexSize, Unused, 0 as sort
            FROM GetSizeStatistics()
            UNION
            SELECT 'Total' as Name, SUM(Rows), SUM(Reserved), SUM(Data), SUM(IndexSize), SUM(Unused), 1 as sort
            FROM GetSizeStatistics()
            ORDER BY sort");
        }

        public DatabaseInfoViewModel GetDatabaseInfo()
        {
            // Both values are read from the connection object's properties, so no query is sent.
            return new DatabaseInfoViewModel()
            {
                ServerName = Db.DataSource,
                DatabaseName = Db.Database
            };
        }

        public RowCountInfoViewModel FillRowCountInfo(RowCountInfoViewModel rowCountInfo)
        {
            // The untyped Query returns dynamic rows, so u's members are resolved at run time from
            // the quoted column aliases. A renamed alias would fail only when the assignments
            // below execute.
            var u = Db
                .Query(
                    @"SELECT Projects as ""ProjectCount"", Branches as ""BranchCount"", Versions as ""VersionCount"", Assemblies as ""AssemblyCount"", Parts as ""DependencyPartCount""
            FROM GetRowCounts(@ProjectId, @BranchId, @VersionId)",
                    new RowCountInfoParams(rowCountInfo.ProjectId, rowCountInfo.BranchId, rowCountInfo.VersionId))
                .Single();

            rowCountInfo.ProjectCount = u.ProjectCount;
            rowCountInfo.BranchCount = u.BranchCount;
            rowCountInfo.VersionCount = u.VersionCount;
            rowCountInfo.AssemblyCount = u.AssemblyCount;
            rowCountInfo.DependencyPartCount = u.DependencyPartCount;
            rowCountInfo.Projects = GetAllProjects();
            // An id of 0 means no filter. For example, ProjectId 0 lists every branch through All,
            // while ProjectId 5 lists only that project's branches.
            rowCountInfo.Branches = rowCountInfo.ProjectId == 0
                ? All<ProjectBranchViewModel>()
                : GetBranchesForProject(rowCountInfo.ProjectId);
            rowCountInfo.Versions = rowCountInfo.BranchId == 0
                ? All<ProjectVersionViewModel>()
                : GetVersionForBranch(rowCountInfo.BranchId);

            // Each list gets a leading "<All>" entry with Id 0, which matches the 0 the id fields
            // use to mean no filter. This assignment replaces the Projects list set above with the
            // prefixed sequence.
            rowCountInfo.Projects = new[] { new ProjectViewModel() { Id = 0, Name = "<All>" } }.Union(rowCountInfo.Projects);
            rowCountInfo.Branches = new[] { new ProjectBranchViewModel() { Id = 0, Name = "<All>" } }.Union(rowCountInfo.Branches);
            rowCountInfo.Versions = new[] { new ProjectVersionViewModel() { Id = 0, VersionString = "<All>" } }.Union(rowCountInfo.Versions);

            return rowCountInfo;
        }

        /// <summary>
        /// Dapper parameter object for GetRowCounts. Each id that is 0 stays null, so the function
        /// receives NULL for that level. For example, (5, 0, 0) sends ProjectId 5, BranchId NULL
        /// and VersionId NULL.
        /// </summary>
        private class RowCountInfoParams
        {
            public RowCountInfoParams(int projectId, int branchId, int versionId)
            {
                if (projectId != 0)
                {
                    ProjectId = projectId;
                }
                if (branchId != 0)
                {
                    BranchId = branchId;
                }
                if (versionId != 0)
                {
                    VersionId = versionId;
                }
            }

            public int? ProjectId { get; private set; }

            public int? BranchId { get; private set; }

            public int? VersionId { get; private set; }
        }

        public void UpdateRelevancy()
        {
            // Runs the procedure without parameters and discards the affected-row count that
            // Execute returns.
            Db
                .Execute(
                    @"RebuildAssemblyRelevancyStatus",
                    commandType: System.Data.CommandType.StoredProcedure);
        }

        public void UpdateCleanup()
        {
            // Runs the Cleanup procedure in the same parameterless way.
            Db
                .Execute(
                    @"Cleanup",
                    commandType: System.Data.CommandType.StoredProcedure);
        }

        #endregion
    }
}
