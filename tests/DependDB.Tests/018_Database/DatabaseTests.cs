using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Transactions;
using System.Xml.Linq;
using Dapper;
using DependDB.Database;
using DependDB.Database.Entities;
using DependDB.Database.Repositories;
using DependDB.Util;
using DependDB.Xml.Enums;
using Xunit;

namespace DependDB.Tests.Database
{
    /// <summary>
    /// Runs against the database of DependDBDataContextConnectionString, loaded from
    /// 018_DependDBDatabase/sql/DependDB.sql. Each test works in a transaction that it never
    /// completes, so its rows are rolled back and other tests' rows do not matter.
    /// </summary>
    public class DatabaseTests : IDisposable
    {
        private readonly EditEntityRepository _repo = new EditEntityRepository();
        private readonly TransactionScope _transaction;

        public DatabaseTests()
        {
            _transaction = _repo.StartTransaction();
        }

        public void Dispose()
        {
            _transaction.Dispose();
            _repo.Dispose();
        }

        /// <summary>
        /// Project with branch Main (versions Old 1.0.0.0, 0 retention days, and Latest
        /// 2.1.0.300) and branch Other (version OtherVersion). Own is in Latest and OtherVersion,
        /// OldOnly in Old, Referenced is unclaimed (ProjectVersion 1). Own's and OldOnly's parts
        /// depend on Referenced's part.
        /// </summary>
        private class Graph
        {
            public ProjectEntity Project;
            public ProjectBranchEntity Main, Other;
            public ProjectVersionEntity Old, Latest, OtherVersion;
            public AssemblyEntity Own, OldOnly, Referenced;
            public TypeEntity Type, OldOnlyType;
            public MemberEntity Member;
            public DependencyPartEntity OwnPart, OldOnlyPart, ReferencedPart;
            public DependencyEntity OwnDependency, OldOnlyDependency;
        }

        private Graph Build()
        {
            var u = Guid.NewGuid().ToString("N");
            var g = new Graph();
            g.Project = new ProjectEntity { Name = "Project " + u, AutoClaimAssemblies = true };
            _repo.Insert<ProjectEntity, int>(g.Project);
            g.Main = Branch(g.Project, "Main");
            g.Other = Branch(g.Project, "Other");
            g.Old = Version(g.Main, "1.0.0.0", 0);
            g.Latest = Version(g.Main, "2.1.0.300", 30);
            g.OtherVersion = Version(g.Other, "1.0.0.0", 30);
            g.Own = Assembly("Own" + u, g.Latest, g.OtherVersion);
            g.OldOnly = Assembly("OldOnly" + u, g.Old);
            g.Referenced = Assembly("Referenced" + u, _repo.Find<ProjectVersionEntity, int>(1));
            g.Type = new TypeEntity { TypeType = TypeTypeEnum.Class, FullyQualifiedTypeName = "N.Type" + u };
            g.OldOnlyType = new TypeEntity { TypeType = TypeTypeEnum.Interface, FullyQualifiedTypeName = "N.OldOnly" + u };
            g.Member = new MemberEntity { MemberType = MemberTypeEnum.Method, MemberSignature = "void M" + u + "()" };
            _repo.Insert<TypeEntity, int>(g.Type);
            _repo.Insert<TypeEntity, int>(g.OldOnlyType);
            _repo.Insert<MemberEntity, int>(g.Member);
            g.OwnPart = Part(g.Own, g.Type, g.Member);
            g.OldOnlyPart = Part(g.OldOnly, g.OldOnlyType, null);
            g.ReferencedPart = Part(g.Referenced, null, null);
            g.OwnDependency = Dependency("MethodCall", g.OwnPart, g.ReferencedPart);
            g.OldOnlyDependency = Dependency("Inheritance", g.OldOnlyPart, g.ReferencedPart);
            return g;
        }

        private ProjectBranchEntity Branch(ProjectEntity project, string name)
        {
            var branch = new ProjectBranchEntity { Project = project, Name = name };
            _repo.Insert<ProjectBranchEntity, int>(branch);
            return branch;
        }

        private ProjectVersionEntity Version(ProjectBranchEntity branch, string version, int retentionTimeInDays)
        {
            var projectVersion = new ProjectVersionEntity { ProjectBranch = branch, Version = VersionSerializer.ToBinary(version), RetentionTimeInDays = retentionTimeInDays };
            _repo.Insert<ProjectVersionEntity, int>(projectVersion);
            return projectVersion;
        }

        private AssemblyEntity Assembly(string name, params ProjectVersionEntity[] versions)
        {
            var assembly = new AssemblyEntity { Name = name, Version = "1.0.0.0", Culture = "neutral", PublicKeyToken = "b77a5c561934e089" };
            _repo.Insert<AssemblyEntity, long>(assembly);
            foreach (var version in versions)
                _repo.Insert(new ProjectVersionAssemblyEntity { Assembly = assembly, ProjectVersion = version });
            return assembly;
        }

        private DependencyPartEntity Part(AssemblyEntity assembly, TypeEntity type, MemberEntity member)
        {
            var part = new DependencyPartEntity { Assembly = assembly, Type = type, Member = member, SourceFile = "A.cs", SourceLine = 7 };
            _repo.Insert<DependencyPartEntity, long>(part);
            return part;
        }

        private DependencyEntity Dependency(string type, DependencyPartEntity dependent, DependencyPartEntity referenced)
        {
            var dependency = new DependencyEntity
            {
                DependencyType = _repo.Where<DependencyTypeEntity>(new { Name = type }).Single(),
                DependentPart = dependent,
                ReferencedPart = referenced
            };
            _repo.Insert(dependency);
            return dependency;
        }

        private void Call(string routine, object parameters = null)
        {
            _repo.Db.Execute(routine, parameters, commandType: CommandType.StoredProcedure);
        }

        private T Scalar<T>(string sql, object parameters = null)
        {
            return _repo.Db.Query<T>(sql, parameters).Single();
        }

        private bool Exists<T>(T entity) where T : EntityBase<T>
        {
            return FindByUniqueValues(entity) != null;
        }

        /// <summary>
        /// The lookup of ReceiverEntityRepository.FindInDatabase.
        /// </summary>
        private T FindByUniqueValues<T>(T entity) where T : EntityBase<T>
        {
            return _repo.Db.Query<T>(string.Format("SELECT * FROM {0} WHERE {1}", typeof(T).Name.Replace("Entity", ""), entity.GetWhereClause()), entity.GetWhereParameters()).SingleOrDefault();
        }

        private long[] LinkedVersions(AssemblyEntity assembly)
        {
            return _repo.Db.Query<long>("SELECT ProjectVersionId FROM ProjectVersionAssembly WHERE AssemblyId = @Id ORDER BY 1", assembly).ToArray();
        }

        [Fact]
        public void GenericRepository_InsertsWithIdFromLastval_FindsUpdatesAndDeletes()
        {
            var project = new ProjectEntity { Name = "Project " + Guid.NewGuid(), AutoClaimAssemblies = true };

            int id = _repo.Insert<ProjectEntity, int>(project);

            Assert.True(id > 1);
            Assert.Equal(id, project.Id);
            Assert.Equal(project.Name, _repo.Find<ProjectEntity, int>(id).Name);
            Assert.Equal(id, _repo.Where<ProjectEntity>(new { project.Name }).Single().Id);
            project.AutoClaimAssemblies = false;
            _repo.Update(project);
            Assert.False(_repo.Find<ProjectEntity, int>(id).AutoClaimAssemblies);
            _repo.Delete(project);
            Assert.Null(_repo.Find<ProjectEntity, int>(id));
        }

        [Fact]
        public void EveryTable_StoresItsEntityAndFindsItByItsUniqueValues()
        {
            var g = Build();
            var link = new ProjectVersionAssemblyEntity { ProjectVersionId = g.Latest.Id, AssemblyId = g.Own.Id };

            Assert.Equal(g.Project, FindByUniqueValues(new ProjectEntity { Name = g.Project.Name }));
            Assert.Equal(g.Other, FindByUniqueValues(new ProjectBranchEntity { ProjectId = g.Project.Id, Name = "Other" }));
            Assert.Equal(g.Latest, FindByUniqueValues(new ProjectVersionEntity { ProjectBranchId = g.Main.Id, Version = VersionSerializer.ToBinary("2.1.0.300") }));
            Assert.Equal(g.Own, FindByUniqueValues(g.Own));
            Assert.Equal(link, FindByUniqueValues(link));
            Assert.Equal(g.Type, FindByUniqueValues(new TypeEntity { FullyQualifiedTypeName = g.Type.FullyQualifiedTypeName }));
            Assert.Equal(g.Member, FindByUniqueValues(new MemberEntity { MemberType = MemberTypeEnum.Method, MemberSignature = g.Member.MemberSignature }));
            Assert.Null(FindByUniqueValues(new MemberEntity { MemberType = MemberTypeEnum.Field, MemberSignature = g.Member.MemberSignature }));
            Assert.Equal(g.OwnPart, FindByUniqueValues(new DependencyPartEntity { AssemblyId = g.Own.Id, TypeId = g.Type.Id, MemberId = g.Member.Id }));
            Assert.Equal(g.ReferencedPart, FindByUniqueValues(new DependencyPartEntity { AssemblyId = g.Referenced.Id }));
            Assert.Equal(g.OwnDependency, FindByUniqueValues(g.OwnDependency));
            Assert.Equal("Usage", FindByUniqueValues(new DependencyTypeEntity { Name = "MethodCall" }).Category);
            Assert.True(FindByUniqueValues(new DependencyCategoryEntity { Id = "Inheritance" }).TraverseIndirectDependencies);

            var latest = _repo.Find<ProjectVersionEntity, int>(g.Latest.Id);
            Assert.Equal("2.1.0.300", VersionSerializer.ToString(latest.Version));
            Assert.Equal(g.Latest.InsertDate, latest.InsertDate, TimeSpan.FromMilliseconds(1));
            Assert.Equal(HashHelper.Hash(g.Type.FullyQualifiedTypeName), _repo.Find<TypeEntity, int>(g.Type.Id).FullyQualifiedTypeNameHash);
            var member = _repo.Find<MemberEntity, int>(g.Member.Id);
            Assert.Equal(MemberTypeEnum.Method, member.MemberType);
            // The member type is stored by name: the web service looks it up with the name as text.
            Assert.Equal("Method", Scalar<string>("SELECT MemberType::text FROM Member WHERE Id = @Id", g.Member));
            Assert.Equal(g.Member.Id, Scalar<int>("SELECT m.Id FROM Member m WHERE m.MemberSignature = @MemberSignature AND m.MemberType = @MemberType",
                new { g.Member.MemberSignature, MemberType = "Method" }));
            // A part without type and member exists once per assembly.
            Assert.ThrowsAny<DbException>(() => Part(g.Referenced, null, null));
        }

        [Fact]
        public void FlagColumns_CompareWithOne()
        {
            var g = Build();

            var owners = _repo.Db.Query<ProjectEntity>(@"SELECT DISTINCT p.* FROM ProjectVersionAssembly pva
                INNER JOIN Assembly a ON pva.AssemblyID = a.ID INNER JOIN ProjectVersion pv ON pva.ProjectVersionID = pv.ID
                INNER JOIN ProjectBranch pb ON pv.ProjectBranchID = pb.ID INNER JOIN Project p ON pb.ProjectID = p.ID
                WHERE a.Name = @Name AND a.Culture = @Culture AND a.PublicKeyToken = @PublicKeyToken AND p.AutoClaimAssemblies = 1", g.Own);
            var indirect = _repo.Db.Query<DependencyTypeEntity>(@"SELECT t.* FROM DependencyType t INNER JOIN DependencyCategory c ON t.Category = c.Id
                WHERE c.TraverseIndirectDependencies = 1 AND c.TraverseInBothDirections = 1").Select(t => t.Name);

            Assert.Equal(g.Project.Id, owners.Single().Id);
            Assert.Equal(new[] { "Implementation", "Inheritance", "MemberImplementation", "MemberOverride" }, indirect.OrderBy(n => n));
        }

        [Fact]
        public void SeedRows_HoldTheUnclaimedVersionAndATypePerDependencyTypeName()
        {
            var unclaimed = _repo.Db.Query<ProjectInfoRow>("SELECT * FROM ProjectInfoView WHERE ProjectVersionId = 1").Single();
            var types = _repo.All<DependencyTypeEntity>().ToDictionary(t => t.Name);

            Assert.Equal("Unclaimed assemblies", unclaimed.ProjectName);
            Assert.Equal("Unclaimed assemblies", unclaimed.BranchName);
            Assert.False(_repo.Find<ProjectEntity, int>(1).AutoClaimAssemblies);
            Assert.True(_repo.Find<ProjectVersionEntity, int>(1).IsPinned);
            // The names of 014's DependencyType enum, which the analyzer stores, and UsesIndirect.
            foreach (var name in new[] { "Inheritance", "Implementation", "MemberOverride", "MemberImplementation", "Instantiation",
                "GenericTypeInstantiation", "GenericParameterConstraint", "IsInst", "AttributeUsage", "LocalVariableDefinition",
                "AttributeParameter", "MethodParameter", "MethodReturnType", "Cast", "MethodCall", "StaticMethodCall", "CatchException",
                "PropertyDefinition", "PropertyParameterDefinition", "FieldDefinition", "FieldAccess", "StaticFieldAccess",
                "EventDefinition", "TypeOf", "UsesIndirect" })
                Assert.Contains(name, types.Keys);
            Assert.Equal(1, _repo.All<DependencyCategoryEntity>().Count(c => c.Id == "Mixin"));
        }

        private class ProjectInfoRow
        {
            public int ProjectVersionId { get; set; }
            public string ProjectName { get; set; }
            public string BranchName { get; set; }
            public string VersionString { get; set; }
        }

        [Fact]
        public void ProjectVersionIsLatestInBranch_OnlyForTheGreatestVersion()
        {
            var g = Build();

            Assert.True(Scalar<bool>("SELECT dbo.ProjectVersionIsLatestInBranch(@projectVersionId)", new { projectVersionId = g.Latest.Id }));
            Assert.False(Scalar<bool>("SELECT dbo.ProjectVersionIsLatestInBranch(@projectVersionId)", new { projectVersionId = g.Old.Id }));
            Assert.True(Scalar<bool>("SELECT dbo.ProjectVersionIsLatestInBranch(@projectVersionId)", new { projectVersionId = g.OtherVersion.Id }));
        }

        [Fact]
        public void DeletionChecks_RefusePinnedVersionsTheUnclaimedVersionAndUnknownIds()
        {
            var g = Build();
            Func<string, int, bool> check = (function, id) => Scalar<bool>(string.Format("SELECT dbo.{0}(@id)", function), new { id });

            Assert.True(check("CanDeleteProject", g.Project.Id));
            Assert.True(check("CanDeleteProjectBranch", g.Main.Id));
            Assert.True(check("CanRequestProjectVersionDeletion", g.Old.Id));
            Assert.False(check("CanDeleteProject", 1));
            Assert.False(check("CanDeleteProjectBranch", 1));
            Assert.False(check("CanRequestProjectVersionDeletion", 1));
            Assert.False(check("CanDeleteProject", -1));
            Assert.False(check("CanDeleteProjectBranch", -1));
            Assert.False(check("CanRequestProjectVersionDeletion", -1));

            g.Old.DeleteRequested = true;
            _repo.Update(g.Old);
            g.OtherVersion.IsPinned = true;
            _repo.Update(g.OtherVersion);

            Assert.False(check("CanRequestProjectVersionDeletion", g.Old.Id));
            Assert.False(check("CanRequestProjectVersionDeletion", g.OtherVersion.Id));
            Assert.False(check("CanDeleteProjectBranch", g.Other.Id));
            Assert.True(check("CanDeleteProjectBranch", g.Main.Id));
            Assert.False(check("CanDeleteProject", g.Project.Id));
        }

        private class SizeStatisticsRow
        {
            public string Name { get; set; }
            public long Rows { get; set; }
            public long Reserved { get; set; }
            public long Data { get; set; }
            public long IndexSize { get; set; }
            public long Unused { get; set; }
        }

        [Fact]
        public void GetSizeStatistics_CountsTheRowsOfEachTableAndTheTotal()
        {
            // The query of WebInterfaceEntityRepository.GetSizeStatistics.
            Func<SizeStatisticsRow[]> statistics = () => _repo.Db.Query<SizeStatisticsRow>(@"SELECT Name, Rows, Reserved, Data, IndexSize, Unused, 0 as sort
            FROM GetSizeStatistics()
            UNION
            SELECT 'Total' as Name, SUM(Rows), SUM(Reserved), SUM(Data), SUM(IndexSize), SUM(Unused), 1 as sort
            FROM GetSizeStatistics()
            ORDER BY sort").ToArray();
            var before = statistics().Single(s => s.Name == "project").Rows;

            Build();
            var after = statistics();

            Assert.Equal(before + 1, after.Single(s => s.Name == "project").Rows);
            Assert.Equal(11, after.Length - 1);
            Assert.Equal("Total", after.Last().Name);
            Assert.Equal(after.Take(11).Sum(s => s.Rows), after.Last().Rows);
        }

        [Fact]
        public void GetRowCounts_CountsInsideTheSelectionAndAllForNull()
        {
            var g = Build();
            Func<int?, int?, int?, long[]> counts = (projectId, branchId, versionId) =>
            {
                var row = (IDictionary<string, object>)_repo.Db.Query(@"SELECT Projects, Branches, Versions, Assemblies, Parts
                    FROM GetRowCounts(@ProjectId, @BranchId, @VersionId)", new { ProjectId = projectId, BranchId = branchId, VersionId = versionId }).Single();
                return row.Values.Cast<long>().ToArray();
            };

            Assert.Equal(new long[] { 1, 2, 3, 2, 2 }, counts(g.Project.Id, null, null));
            Assert.Equal(new long[] { 1, 1, 1, 1, 1 }, counts(null, g.Other.Id, null));
            Assert.Equal(new long[] { 1, 1, 1, 1, 1 }, counts(g.Project.Id, g.Main.Id, g.Old.Id));
            Assert.Equal(new long[] { 0, 0, 0, 0, 0 }, counts(g.Project.Id, 1, null));
            Assert.Equal(Scalar<long>("SELECT count(*) FROM Project"), counts(null, null, null)[0]);
        }

        [Fact]
        public void CreateTableFromXmlList_ReturnsTheDistinctIdsOfTheSerializedList()
        {
            // The list as WebserviceEntityRepository.SerializeListToXmlString writes it.
            var xml = new XElement("L", new long[] { 17, 5000000000, 17 }.Select(i => new XElement("V", i))).ToString();

            var ids = _repo.Db.Query<long>("SELECT x.Id FROM CreateTableFromXmlList(@PartIds) AS x", new { PartIds = xml });

            Assert.Equal(new long[] { 17, 5000000000 }, ids.OrderBy(i => i));
        }

        [Fact]
        public void ReceiverRoutines_DeleteTheLinksOfAVersionAndTheDependenciesOfADependentAssembly()
        {
            var g = Build();

            Call("DeleteProjectAssemblyAssociations", new { Id = g.Latest.Id });
            Call("DeleteDependenciesByDependentAssembly", new { AssemblyId = g.Own.Id });

            Assert.Equal(new long[] { g.OtherVersion.Id }, LinkedVersions(g.Own));
            Assert.Equal(new long[] { g.Old.Id }, LinkedVersions(g.OldOnly));
            Assert.False(Exists(g.OwnDependency));
            Assert.True(Exists(g.OldOnlyDependency));
            Assert.True(Exists(g.OwnPart));
            Assert.True(Exists(g.ReferencedPart));
        }

        [Fact]
        public void DeleteProjectAndBranch_DeleteTheirVersionsAndOrphansButKeepWhatOthersReference()
        {
            var g = Build();
            var other = Build();
            // An assembly of another project depends on Own, so Own outlives its project.
            var usesOwn = Dependency("MethodCall", other.OwnPart, g.OwnPart);

            Call("DeleteProjectBranch", new { branchId = g.Other.Id });

            Assert.Null(_repo.Find<ProjectBranchEntity, int>(g.Other.Id));
            Assert.Null(_repo.Find<ProjectVersionEntity, int>(g.OtherVersion.Id));
            Assert.Equal(new long[] { g.Latest.Id }, LinkedVersions(g.Own));

            Call("DeleteProject", new { projectId = g.Project.Id });
            Call("DeleteProject", new { projectId = 1 });

            Assert.Null(_repo.Find<ProjectEntity, int>(g.Project.Id));
            Assert.Null(_repo.Find<ProjectVersionEntity, int>(g.Latest.Id));
            Assert.NotNull(_repo.Find<ProjectVersionEntity, int>(1));
            Assert.Equal(new long[] { 1 }, LinkedVersions(g.Own));
            Assert.True(Exists(usesOwn));
            Assert.False(Exists(g.OwnDependency));
            Assert.Null(_repo.Find<AssemblyEntity, long>(g.OldOnly.Id));
            Assert.Null(_repo.Find<DependencyPartEntity, long>(g.OldOnlyPart.Id));
            Assert.Null(_repo.Find<TypeEntity, int>(g.OldOnlyType.Id));
            Assert.NotNull(_repo.Find<TypeEntity, int>(g.Type.Id));
            Assert.NotNull(_repo.Find<AssemblyEntity, long>(g.Referenced.Id));
            Assert.NotNull(_repo.Find<ProjectEntity, int>(other.Project.Id));
        }

        [Fact]
        public void RebuildAssemblyRelevancyStatus_MarksLatestVersionsTheirAssembliesAndDependencies()
        {
            var g = Build();

            Call("RebuildAssemblyRelevancyStatus");

            Func<ProjectVersionEntity, ProjectVersionEntity> reload = v => _repo.Find<ProjectVersionEntity, int>(v.Id);
            Assert.Equal(RelevancyStatus.RelevantForQueries, reload(g.Latest).RelevancyStatus);
            Assert.Null(reload(g.Latest).RetentionTimeStartDate);
            Assert.Equal(RelevancyStatus.Cleanupable, reload(g.Old).RelevancyStatus);
            Assert.NotNull(reload(g.Old).RetentionTimeStartDate);
            Assert.Equal(RelevancyStatus.RelevantForQueries, reload(g.OtherVersion).RelevancyStatus);
            Assert.Equal(1, Scalar<int?>("SELECT QueryRelevancy FROM Dependency WHERE DependentPartId = @Id", g.OwnPart));
            Assert.Null(Scalar<int?>("SELECT QueryRelevancy FROM Dependency WHERE DependentPartId = @Id", g.OldOnlyPart));

            // The query of WebserviceEntityRepository.GetProjectInfosForAssemblies: the unclaimed
            // assembly is relevant through the latest version that uses it.
            var rows = _repo.Db.Query(@"SELECT DISTINCT 
                  x.Id as ""AssemblyId"", ap.ProjectVersionId as ""Id"", ap.ProjectName as ""ProjectName"", ap.Version as ""ProjectVersion"", ap.RelevancyStatus as ""RelevancyStatus"",
                  sp.ProjectName as ""SourceProjectName"", sp.BranchName as ""SourceBranchName"", sp.VersionString as ""SourceVersionString""
                FROM AssemblyProjectInfoView ap
                  INNER JOIN CreateTableFromXmlList(@AssemblyIds) AS x ON ap.AssemblyId = x.Id
                  LEFT OUTER JOIN ProjectInfoView sp ON sp.ProjectVersionId = ap.RelevancyStatusSourceProjectVersion",
                new { AssemblyIds = new XElement("L", new XElement("V", g.Referenced.Id), new XElement("V", g.OldOnly.Id)).ToString() })
                .Cast<IDictionary<string, object>>().ToDictionary(r => (long)r["AssemblyId"]);
            var referenced = rows[g.Referenced.Id];
            Assert.Equal(1, referenced["Id"]);
            Assert.Equal((short)RelevancyStatus.RelevantForQueries, referenced["RelevancyStatus"]);
            Assert.Equal(string.Format("{0}, Main, v2.1.0.300", g.Project.Name),
                string.Format("{0}, {1}, v{2}", referenced["SourceProjectName"], referenced["SourceBranchName"], referenced["SourceVersionString"]));
            Assert.Equal((short)RelevancyStatus.Cleanupable, rows[g.OldOnly.Id]["RelevancyStatus"]);
            Assert.Null(rows[g.OldOnly.Id]["SourceProjectName"]);
            Assert.Equal(VersionSerializer.ToBinary("1.0.0.0").ToArray(), rows[g.OldOnly.Id]["ProjectVersion"]);
            // The query of WebserviceEntityRepository.CheckIfAssemblyOfTypeHasUnclaimedReferencedVersions.
            Assert.Equal(1, Scalar<int>(@"SELECT COUNT(*) FROM ProjectBranch pb
                INNER JOIN ProjectVersion pv ON pv.ProjectBranchId = pb.Id INNER JOIN ProjectVersionAssembly pva ON pva.ProjectVersionId = pv.Id
                INNER JOIN Assembly a ON a.Id = pva.AssemblyId
                WHERE a.Name = @AssemblyName AND pb.Name = 'Unclaimed assemblies' AND pv.RelevancyStatus = dbo.RelevancyStatus_RelevantForQueries()",
                new { AssemblyName = g.Referenced.Name }));

            g.Old.IsPinned = true;
            _repo.Update(g.Old);
            Call("RebuildAssemblyRelevancyStatus");

            Assert.Equal(RelevancyStatus.NonCleanupable, reload(g.Old).RelevancyStatus);
        }

        [Fact]
        public void Cleanup_DeletesExpiredAndRequestedVersionsUnlessPinned()
        {
            var g = Build();
            var pinned = Version(g.Other, "0.9.0.0", 30);
            pinned.IsPinned = pinned.DeleteRequested = true;
            _repo.Update(pinned);
            g.OtherVersion.DeleteRequested = true;
            _repo.Update(g.OtherVersion);

            Call("RebuildAssemblyRelevancyStatus");
            Call("Cleanup");

            Assert.Null(_repo.Find<ProjectVersionEntity, int>(g.Old.Id));
            Assert.Null(_repo.Find<ProjectVersionEntity, int>(g.OtherVersion.Id));
            Assert.NotNull(_repo.Find<ProjectVersionEntity, int>(pinned.Id));
            Assert.NotNull(_repo.Find<ProjectVersionEntity, int>(g.Latest.Id));
            Assert.NotNull(_repo.Find<ProjectVersionEntity, int>(1));
            Assert.Null(_repo.Find<AssemblyEntity, long>(g.OldOnly.Id));
            Assert.Equal(new long[] { g.Latest.Id }, LinkedVersions(g.Own));
            Assert.True(Exists(g.OwnDependency));
        }
    }
}
