/*
 * Integration tests for WebInterfaceEntityRepository against the database named by the
 * DependDBDataContextConnectionString setting, parsed here with Npgsql. They cover browsing,
 * delete checks, size statistics, row counts, relevancy and cleanup, and generic view-model CRUD.
 * The constructor writes the fixture rows in dependency order, and Dispose removes them after
 * unpinning any pinned version, because a pinned version stops DeleteProject. Some assertions rely
 * on rows already in the database, project 1 and project version 1, so database-wide counts are
 * checked as lower bounds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Configuration;
using System.Linq;
using DependDB.Database.Entities;
using DependDB.Database.Repositories;
using DependDB.Util;
using DependDB.Web;
using DependDB.Web.Models;
using Npgsql;
using Xunit;

namespace DependDB.Tests.Web
{
    /// <summary>
    /// Each test gets its own project (branch "main", versions 1.0 and 2.0, one assembly with one
    /// part in 2.0), made through the repository, and deletes it afterwards.
    /// </summary>
    public class WebInterfaceEntityRepositoryTests : IDisposable
    {
        /// <summary>
        /// Inserts, finds, updates and deletes go through view models here, while _entities writes
        /// the link row and the dependency part as plain entities.
        /// </summary>
        private readonly WebInterfaceEntityRepository _repository = new WebInterfaceEntityRepository();
        private readonly EditEntityRepository _entities = new EditEntityRepository();
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own fresh set of ids.
        /// </summary>
        private readonly int _projectId, _branchId, _version1Id, _version2Id;
        private readonly long _assemblyId;

        /// <summary>
        /// Each insert needs the id returned by the one before it: branch needs project, versions
        /// need branch, and the link and part need the assembly and version 2.0.
        /// </summary>
        public WebInterfaceEntityRepositoryTests()
        {
            // The Guid suffix keeps this project's name distinct from any other project row.
            _projectId = _repository.Insert<ProjectEntity, int>(new ProjectViewModel { Name = "Web test " + Guid.NewGuid() });
            _branchId = _repository.Insert<ProjectBranchEntity, int>(new ProjectBranchViewModel { ProjectId = _projectId, Name = "main" });
            _version1Id = InsertVersion("1.0");
            _version2Id = InsertVersion("2.0");
            _assemblyId = InsertAssembly();
            _entities.Insert(new ProjectVersionAssemblyEntity { ProjectVersionId = _version2Id, AssemblyId = _assemblyId });
            _entities.Insert<DependencyPartEntity, long>(new DependencyPartEntity { AssemblyId = _assemblyId });
        }

        private int InsertVersion(string version)
        {
            return _repository.Insert<ProjectVersionEntity, int>(new ProjectVersionViewModel
            {
                Version = VersionSerializer.ToBinary(version), ProjectBranchId = _branchId, InsertDate = DateTime.UtcNow, RetentionTimeInDays = 30
            });
        }

        /// <summary>
        /// The Guid in the name keeps each assembly distinct, which lets FindUnclaimedAssemblies
        /// tell an extra one apart from the fixture's.
        /// </summary>
        private long InsertAssembly()
        {
            return _repository.Insert<AssemblyEntity, long>(new AssemblyViewModel { Name = "WebTest" + Guid.NewGuid(), Version = "1.0.0.0", Culture = "", PublicKeyToken = "" });
        }

        /// <summary>
        /// DeleteBranchAndProject shows that DeleteProject leaves the project in place while a
        /// version is pinned, so pins are cleared before deleting. The assembly is deleted on its
        /// own afterwards.
        /// </summary>
        public void Dispose()
        {
            foreach (var version in _repository.GetVersionForBranch(_branchId).Where(v => v.IsPinned))
            {
                version.IsPinned = false;
                _repository.Update<ProjectVersionEntity>(version);
            }
            _repository.DeleteProject(new ProjectViewModel { Id = _projectId });
            _repository.Delete<AssemblyEntity>(new AssemblyViewModel { Id = _assemblyId });
            _entities.Dispose();
        }

        [Fact]
        public void Browse_ListsProjectsBranchesVersionsAndAssembliesWithCountsAndFlags()
        {
            var project = _repository.GetAllProjects().Single(p => p.Id == _projectId);
            Assert.Equal(1, project.BranchCount);
            Assert.True(project.CanBeDeleted);
            // Project 1 is a row already in the database and is expected to be undeletable.
            Assert.False(_repository.GetAllProjects().Single(p => p.Id == 1).CanBeDeleted);

            var branch = _repository.GetBranchesForProject(_projectId).Single();
            // The branch has both fixture versions, so VersionCount is 2.
            Assert.Equal(new object[] { _branchId, "main", 2, true }, new object[] { branch.Id, branch.Name, branch.VersionCount, branch.CanBeDeleted });

            var versions = _repository.GetVersionForBranch(_branchId).ToList();
            Assert.Equal(new[] { "1.0.0.0", "2.0.0.0" }, versions.Select(v => v.VersionString));
            // Only version 2.0 is linked to the assembly, so the counts come out 0 and 1.
            Assert.Equal(new[] { 0, 1 }, versions.Select(v => v.AssemblyCount));
            // Version 1.0 is unpinned and has no deletion request yet, so a request is allowed.
            Assert.True(versions[0].CanRequestDeletion);

            Assert.Equal(_assemblyId, _repository.GetAssembliesForProjectVersion(_version2Id).Single().Id);
            Assert.Empty(_repository.GetAssembliesForProjectVersion(_version1Id));
        }

        [Fact]
        public void FindUnclaimedAssemblies_ListsTheAssembliesOfProjectVersion1()
        {
            var unclaimed = InsertAssembly();
            try
            {
                // Linking the new assembly to project version 1 is what makes it unclaimed. The
                // fixture assembly is linked only to the test project's version 2.0, so it must
                // not appear.
                _entities.Insert(new ProjectVersionAssemblyEntity { ProjectVersionId = 1, AssemblyId = unclaimed });
                var ids = _repository.FindUnclaimedAssemblies().Select(a => a.Id).ToList();
                Assert.Contains(unclaimed, ids);
                Assert.DoesNotContain(_assemblyId, ids);
            }
            finally
            {
                // The extra assembly is removed in finally, so it is cleaned up even when an
                // assertion fails.
                _repository.Delete<AssemblyEntity>(new AssemblyViewModel { Id = unclaimed });
            }
        }

        [Fact]
        public void DeleteBranchAndProject_RunOnlyWhereTheCheckAllows()
        {
            var otherBranch = _repository.Insert<ProjectBranchEntity, int>(new ProjectBranchViewModel { ProjectId = _projectId, Name = "other" });
            Assert.True(_repository.CanDeleteBranch(otherBranch));
            _repository.DeleteBranch(new ProjectBranchViewModel { Id = otherBranch });
            Assert.Null(_repository.Find<ProjectBranchViewModel>(otherBranch));

            // Pinning version 1.0 makes both checks false, and DeleteProject then leaves the
            // project in place without throwing.
            var version = _repository.Find<ProjectVersionViewModel>(_version1Id);
            version.IsPinned = true;
            _repository.Update<ProjectVersionEntity>(version);
            Assert.False(_repository.CanDeleteBranch(_branchId));
            Assert.False(_repository.CanDeleteProject(_projectId));
            _repository.DeleteProject(new ProjectViewModel { Id = _projectId });
            Assert.NotNull(_repository.Find<ProjectViewModel>(_projectId));

            // Once unpinned, the project can be deleted, and the branch lookup returning null
            // shows that its branch went with it.
            version.IsPinned = false;
            _repository.Update<ProjectVersionEntity>(version);
            Assert.True(_repository.CanDeleteProject(_projectId));
            _repository.DeleteProject(new ProjectViewModel { Id = _projectId });
            Assert.Null(_repository.Find<ProjectViewModel>(_projectId));
            Assert.Null(_repository.Find<ProjectBranchViewModel>(_branchId));
        }

        [Fact]
        public void Statistics_SizesWithTotalRowAndDatabaseInfo()
        {
            var sizes = _repository.GetSizeStatistics().ToList();
            // The last row is the total and every earlier row is a table. The project table holds
            // at least the fixture project and project 1, hence Rows >= 2.
            var total = sizes.Last();
            var tables = sizes.Take(sizes.Count - 1).ToList();
            Assert.Equal("Total", total.Name);
            Assert.Contains(tables, s => s.Name == "project" && s.Rows >= 2 && s.Reserved > 0);
            // The total's Rows and Reserved must equal the sums over the table rows.
            Assert.Equal(tables.Sum(s => s.Rows), total.Rows);
            Assert.Equal(tables.Sum(s => s.Reserved), total.Reserved);

            var info = _repository.GetDatabaseInfo();
            var expected = new NpgsqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["DependDBDataContextConnectionString"].ConnectionString);
            Assert.Equal(expected.Database, info.DatabaseName);
            // The server name only needs to contain the host, so extra text such as a port does
            // not fail the check.
            Assert.Contains(expected.Host, info.ServerName);
        }

        [Fact]
        public void FillRowCountInfo_CountsInsideTheSelection_ZeroMeaningAll()
        {
            // A default view model has zero ids, which select everything. The version count is at
            // least 3: the fixture's two versions plus project version 1.
            var all = _repository.FillRowCountInfo(new RowCountInfoViewModel());
            Assert.True(all.ProjectCount >= 2 && all.VersionCount >= 3 && all.AssemblyCount >= 1);
            // Each selection list starts with an "<All>" entry ahead of the real rows.
            Assert.Equal("<All>", all.Projects.First().Name);
            Assert.Contains(all.Branches, b => b.Id == _branchId);

            var project = _repository.FillRowCountInfo(new RowCountInfoViewModel { ProjectId = _projectId });
            // Counts order is project, branch, version, assembly, part. The project selection
            // gives 1 project, 1 branch, 2 versions, 1 assembly and 1 part.
            Assert.Equal(new long[] { 1, 1, 2, 1, 1 }, Counts(project));
            Assert.Equal(new[] { "<All>", "main" }, project.Branches.Select(b => b.Name));

            var branch = _repository.FillRowCountInfo(new RowCountInfoViewModel { ProjectId = _projectId, BranchId = _branchId });
            Assert.Equal(new long[] { 1, 1, 2, 1, 1 }, Counts(branch));
            Assert.Equal(new[] { "<All>", "1.0.0.0", "2.0.0.0" }, branch.Versions.Select(v => v.VersionString));

            var version = _repository.FillRowCountInfo(new RowCountInfoViewModel { ProjectId = _projectId, BranchId = _branchId, VersionId = _version1Id });
            // Version 1.0 has no linked assembly, so both the assembly and part counts drop to 0.
            Assert.Equal(new long[] { 1, 1, 1, 0, 0 }, Counts(version));
        }

        /// <summary>
        /// Returns the counts in a fixed order so a whole selection can be compared with one array.
        /// </summary>
        private static long[] Counts(RowCountInfoViewModel info)
        {
            return new[] { info.ProjectCount, info.BranchCount, info.VersionCount, info.AssemblyCount, info.DependencyPartCount };
        }

        [Fact]
        public void UpdateRelevancyAndCleanup_MarkTheLatestVersion_AndRemoveARequestedOne()
        {
            // After UpdateRelevancy, the older version 1.0 is NonCleanupable with a retention
            // start date, and the latest, 2.0, is RelevantForQueries.
            _repository.UpdateRelevancy();
            var versions = _repository.GetVersionForBranch(_branchId).ToList();
            Assert.Equal(RelevancyStatus.NonCleanupable, versions[0].RelevancyStatus);
            Assert.Equal(RelevancyStatus.RelevantForQueries, versions[1].RelevancyStatus);
            Assert.NotNull(versions[0].RetentionTimeStartDate);

            // Once deletion is requested, a second request is refused, and UpdateCleanup removes
            // version 1.0 so only 2.0 remains.
            versions[0].DeleteRequested = true;
            _repository.Update<ProjectVersionEntity>(versions[0]);
            Assert.False(_repository.CanRequestProjectVersionDeletion(_version1Id));
            _repository.UpdateCleanup();
            Assert.Equal(new[] { _version2Id }, _repository.GetVersionForBranch(_branchId).Select(v => v.Id));
        }

        [Fact]
        public void ViewModels_InsertFindUpdateWhereDelete_AndDuplicateBranchNameIsRefused()
        {
            var branch = new ProjectBranchViewModel { ProjectId = _projectId, Name = "main" };
            var results = new List<ValidationResult>();
            // With validateAllProperties set, a second branch named "main" in the same project
            // fails on the Name member only.
            Assert.False(Validator.TryValidateObject(branch, new ValidationContext(branch), results, true));
            Assert.Equal(new[] { "Name" }, results.Single().MemberNames);

            branch.Name = "feature";
            Assert.True(Validator.TryValidateObject(branch, new ValidationContext(branch), results, true));
            // Insert returns the new id, and it is stored back on the view model so that Find,
            // Update and Delete can use it.
            branch.Id = _repository.Insert<ProjectBranchEntity, int>(branch);
            Assert.Equal("feature", _repository.Find<ProjectBranchViewModel>(branch.Id).Name);

            branch.Name = "renamed";
            _repository.Update<ProjectBranchEntity>(branch);
            // Where filters on the properties of the anonymous object. Names are sorted so the
            // comparison does not depend on row order.
            Assert.Equal(new[] { "main", "renamed" }, _repository.Where<ProjectBranchViewModel>(new { ProjectId = _projectId }).Select(b => b.Name).OrderBy(n => n));

            _repository.Delete<ProjectBranchEntity>(branch);
            Assert.Null(_repository.Find<ProjectBranchViewModel>(branch.Id));
            // The category with id "Mixin" is a row already in the database, not one the fixture
            // creates.
            Assert.Contains(_repository.All<DependencyCategoryViewModel>(), c => c.Id == "Mixin");
        }
    }
}
