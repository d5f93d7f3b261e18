/*
 * Tests the database schema, its seed rows and its stored routines (DeleteProject,
 * RebuildAssemblyRelevancyStatus, Cleanup, ProjectVersionIsLatestInBranch, CreateTableFromXmlList)
 * through one EditEntityRepository per test. The constructor opens a transaction scope on that
 * repository, and every helper inserts or queries through the same repository, so a test's rows
 * stay inside that scope. Build inserts a small project graph whose names carry a fresh GUID
 * suffix, so two graphs in one test, or rows from earlier runs, never share unique values. Tests
 * then call routines with Call and check the outcome through Find, Scalar, Exists and
 * LinkedVersions.
 */
using System;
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
using DependDB.WebService;
using DependDB.WebService.Interfaces;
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
        /// <summary>
        /// Shared by every helper: inserts, Find, Where and the raw Dapper queries on Db all run on
        /// this repository's connection, which is why they see each other's uncommitted rows.
        /// </summary>
        private readonly EditEntityRepository _repo = new EditEntityRepository();
        private readonly TransactionScope _transaction;

        public DatabaseTests()
        {
            // Started before any test body runs; nothing calls Complete on it, so all inserts and
            // routine effects stay uncommitted.
            _transaction = _repo.StartTransaction();
        }

        public void Dispose()
        {
            // The scope is ended first, while the repository that opened it still exists, and only
            // then is the repository disposed.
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
            // The "N" format gives 32 hex digits without hyphens; appending them keeps Project,
            // Assembly, Type and Member names unique, so the DeleteProject test can call Build
            // twice without unique-value clashes.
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
            // Version row 1 is the seeded "Unclaimed assemblies" version, so Referenced belongs to
            // no project built here.
            g.Referenced = Assembly("Referenced" + u, _repo.Find<ProjectVersionEntity, int>(1));
            g.Type = new TypeEntity { TypeType = TypeTypeEnum.Class, FullyQualifiedTypeName = "N.Type" + u };
            g.OldOnlyType = new TypeEntity { TypeType = TypeTypeEnum.Interface, FullyQualifiedTypeName = "N.OldOnly" + u };
            g.Member = new MemberEntity { MemberType = MemberTypeEnum.Method, MemberSignature = "void M" + u + "()" };
            _repo.Insert<TypeEntity, int>(g.Type);
            _repo.Insert<TypeEntity, int>(g.OldOnlyType);
            _repo.Insert<MemberEntity, int>(g.Member);
            g.OwnPart = Part(g.Own, g.Type, g.Member);
            g.OldOnlyPart = Part(g.OldOnly, g.OldOnlyType, null);
            // A part with neither type nor member stands for the assembly itself; a second such
            // part for the same assembly is rejected by the database.
            g.ReferencedPart = Part(g.Referenced, null, null);
            g.OwnDependency = Dependency("MethodCall", g.OwnPart, g.ReferencedPart);
            g.OldOnlyDependency = Dependency("Inheritance", g.OldOnlyPart, g.ReferencedPart);
            return g;
        }

        private ProjectBranchEntity Branch(ProjectEntity project, string name)
        {
            var branch = new ProjectBranchEntity { Project = project, Name = name };
            // Insert sets the entity's Id; later lookups such as ProjectId = g.Project.Id rely on
            // it.
            _repo.Insert<ProjectBranchEntity, int>(branch);
            return branch;
        }

        private ProjectVersionEntity Version(ProjectBranchEntity branch, string version, int retentionTimeInDays)
        {
            var projectVersion = new ProjectVersionEntity { ProjectBranch = branch, Version = VersionSerializer.ToBinary(version), RetentionTimeInDays = retentionTimeInDays };
            _repo.Insert<ProjectVersionEntity, int>(projectVersion);
            return projectVersion;
        }

        /// <summary>
        /// Adds one ProjectVersionAssembly link per given version; passing none would leave the
        /// assembly unlinked. Version, culture and token are the same for every assembly, so only
        /// the name tells them apart.
        /// </summary>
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
            // The type comes from the seeded DependencyType rows; Single throws if the name is
            // missing or occurs twice.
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
            // Dapper turns the properties of the parameters object into routine arguments, so new
            // { projectId = 5 } passes projectId = 5.
            _repo.Db.Execute(routine, parameters, commandType: CommandType.StoredProcedure);
        }

        private T Scalar<T>(string sql, object parameters = null)
        {
            // Single makes the query fail unless it returns exactly one row.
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
            // The table name is the entity type name without "Entity", e.g.
            // ProjectVersionAssemblyEntity becomes ProjectVersionAssembly. SingleOrDefault gives
            // null when no row matches and throws when more than one does.
            return _repo.Db.Query<T>(string.Format("SELECT * FROM {0} WHERE {1}", typeof(T).Name.Replace("Entity", ""), entity.GetWhereClause()), entity.GetWhereParameters()).SingleOrDefault();
        }

        private long[] LinkedVersions(AssemblyEntity assembly)
        {
            // Dapper binds @Id to the assembly's Id property; ordering by the first column makes
            // the array comparable with an expected array.
            return _repo.Db.Query<long>("SELECT ProjectVersionId FROM ProjectVersionAssembly WHERE AssemblyId = @Id ORDER BY 1", assembly).ToArray();
        }

        [Fact]
        public void EveryTable_StoresItsEntityAndFindsItByItsUniqueValues()
        {
            var g = Build();
            // Built from the two ids only, so the lookup below shows that the link table's unique
            // values are exactly this pair.
            var link = new ProjectVersionAssemblyEntity { ProjectVersionId = g.Latest.Id, AssemblyId = g.Own.Id };

            Assert.Equal(g.Project, FindByUniqueValues(new ProjectEntity { Name = g.Project.Name }));
            Assert.Equal(g.Other, FindByUniqueValues(new ProjectBranchEntity { ProjectId = g.Project.Id, Name = "Other" }));
            Assert.Equal(g.Latest, FindByUniqueValues(new ProjectVersionEntity { ProjectBranchId = g.Main.Id, Version = VersionSerializer.ToBinary("2.1.0.300") }));
            Assert.Equal(g.Own, FindByUniqueValues(g.Own));
            Assert.Equal(link, FindByUniqueValues(link));
            Assert.Equal(g.Type, FindByUniqueValues(new TypeEntity { FullyQualifiedTypeName = g.Type.FullyQualifiedTypeName }));
            Assert.Equal(g.Member, FindByUniqueValues(new MemberEntity { MemberType = MemberTypeEnum.Method, MemberSignature = g.Member.MemberSignature }));
            // Same signature but a different member type finds nothing, so MemberType is part of a
            // member's unique values.
            Assert.Null(FindByUniqueValues(new MemberEntity { MemberType = MemberTypeEnum.Field, MemberSignature = g.Member.MemberSignature }));
            Assert.Equal(g.OwnPart, FindByUniqueValues(new DependencyPartEntity { AssemblyId = g.Own.Id, TypeId = g.Type.Id, MemberId = g.Member.Id }));
            Assert.Equal(g.ReferencedPart, FindByUniqueValues(new DependencyPartEntity { AssemblyId = g.Referenced.Id }));
            Assert.Equal(g.OwnDependency, FindByUniqueValues(g.OwnDependency));
            Assert.Equal("Usage", FindByUniqueValues(new DependencyTypeEntity { Name = "MethodCall" }).Category);
            Assert.True(FindByUniqueValues(new DependencyCategoryEntity { Id = "Inheritance" }).TraverseIndirectDependencies);

            var latest = _repo.Find<ProjectVersionEntity, int>(g.Latest.Id);
            Assert.Equal("2.1.0.300", VersionSerializer.ToString(latest.Version));
            // Insert dates are compared with a 1 ms tolerance rather than exactly.
            Assert.Equal(g.Latest.InsertDate, latest.InsertDate, TimeSpan.FromMilliseconds(1));
            // The database holds the name's hash as computed by HashHelper.Hash.
            Assert.Equal(HashHelper.Hash(g.Type.FullyQualifiedTypeName), _repo.Find<TypeEntity, int>(g.Type.Id).FullyQualifiedTypeNameHash);
            var member = _repo.Find<MemberEntity, int>(g.Member.Id);
            Assert.Equal(MemberTypeEnum.Method, member.MemberType);
            // The member type is stored by name: the web service looks it up with the name as text.
            Assert.Equal("Method", Scalar<string>("SELECT MemberType::text FROM Member WHERE Id = @Id", g.Member));
            // Passing the name "Method" as text must match the stored member type.
            Assert.Equal(g.Member.Id, Scalar<int>("SELECT m.Id FROM Member m WHERE m.MemberSignature = @MemberSignature AND m.MemberType = @MemberType",
                new { g.Member.MemberSignature, MemberType = "Method" }));
            // A part without type and member exists once per assembly.
            Assert.ThrowsAny<DbException>(() => Part(g.Referenced, null, null));
        }

        [Fact]
        public void AMemberOfTypeNone_HasNoSignature_AndHashesAndComparesByItsType()
        {
            // A part with a type but no member yields a member of type None without a signature.
            var none = new MemberEntity(new DependDB.Xml.DependencyPart { fullyQualifiedTypeName = "A.T", typeType = TypeTypeEnum.Class });
            // The set compares entities through EntityComparer, so Contains below matches by
            // unique values, not by reference.
            var set = new System.Collections.Generic.HashSet<IEntityBase>(new EntityComparer()) { none };

            Assert.Null(none.MemberSignature);
            Assert.Contains(new MemberEntity { MemberType = MemberTypeEnum.None }, set);
            // A None member with a signature does not match the stored one, so the signature takes
            // part in the comparison.
            Assert.DoesNotContain(new MemberEntity { MemberType = MemberTypeEnum.None, MemberSignature = "void M()" }, set);
            Assert.False(none.EqualsByUniqueValues(new MemberEntity { MemberType = MemberTypeEnum.Method, MemberSignature = "void M()" }));
        }

        [Fact]
        public void SeedRows_HoldTheUnclaimedVersionAndATypePerDependencyTypeName()
        {
            // Version 1 is expected to exist as a seed row, with exactly one row in
            // ProjectInfoView.
            var unclaimed = _repo.Db.Query<ProjectInfoRow>("SELECT * FROM ProjectInfoView WHERE ProjectVersionId = 1").Single();
            // ToDictionary throws on a repeated name, so this also checks that the seeded type
            // names are distinct.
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
            // Exactly one category row must have the id "Mixin".
            Assert.Equal(1, _repo.All<DependencyCategoryEntity>().Count(c => c.Id == "Mixin"));
        }

        /// <summary>
        /// Dapper fills these properties from ProjectInfoView columns of the same names.
        /// </summary>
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
            // OtherVersion is the only version of branch Other, so it is the latest there even
            // though its number equals Old's; the check is per branch.
            Assert.True(Scalar<bool>("SELECT dbo.ProjectVersionIsLatestInBranch(@projectVersionId)", new { projectVersionId = g.OtherVersion.Id }));
        }

        [Fact]
        public void CreateTableFromXmlList_ReturnsTheDistinctIdsOfTheSerializedList()
        {
            // The list as WebserviceEntityRepository.SerializeListToXmlString writes it.
            var xml = new XElement("L", new long[] { 17, 5000000000, 17 }.Select(i => new XElement("V", i))).ToString();

            // The input lists 17 twice and 5000000000, which is beyond int range; the expected
            // result is {17, 5000000000}, so duplicates collapse and ids keep their 64-bit values.
            var ids = _repo.Db.Query<long>("SELECT x.Id FROM CreateTableFromXmlList(@PartIds) AS x", new { PartIds = xml });

            // Sorted first, so no particular row order is assumed from the function.
            Assert.Equal(new long[] { 17, 5000000000 }, ids.OrderBy(i => i));
        }

        [Fact]
        public void DeleteProject_DeletesWhatItLeavesOrphanedButKeepsWhatOthersReference()
        {
            var g = Build();
            // A second, independent graph; its own project must survive the deletion of the first.
            var other = Build();
            // An assembly of another project depends on Own, so Own outlives its project.
            var usesOwn = Dependency("MethodCall", other.OwnPart, g.OwnPart);

            Call("DeleteProject", new { projectId = g.Project.Id });

            Assert.Null(_repo.Find<ProjectEntity, int>(g.Project.Id));
            // Own lost both of its project's versions but is still referenced, so it remains,
            // linked only to the unclaimed version 1.
            Assert.Equal(new long[] { 1 }, LinkedVersions(g.Own));
            Assert.True(Exists(usesOwn));
            // The dependency from Own to Referenced goes with the project, while usesOwn, owned by
            // the other project, stays.
            Assert.False(Exists(g.OwnDependency));
            Assert.Null(_repo.Find<AssemblyEntity, long>(g.OldOnly.Id));
            Assert.Null(_repo.Find<DependencyPartEntity, long>(g.OldOnlyPart.Id));
            // OldOnly, its part and its type were used only by the deleted project, so all three
            // are gone; Type stays because Own's part still uses it.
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
            // Latest, the latest version of Main, is relevant and has no retention start date.
            Assert.Equal(RelevancyStatus.RelevantForQueries, reload(g.Latest).RelevancyStatus);
            Assert.Null(reload(g.Latest).RetentionTimeStartDate);
            Assert.Equal(RelevancyStatus.Cleanupable, reload(g.Old).RelevancyStatus);
            // Old is not latest, so it becomes cleanupable and gets a retention start date.
            Assert.NotNull(reload(g.Old).RetentionTimeStartDate);
            Assert.Equal(RelevancyStatus.RelevantForQueries, reload(g.OtherVersion).RelevancyStatus);
            // Own's dependency belongs to a relevant version and gets QueryRelevancy 1; OldOnly's,
            // in a cleanupable version only, stays null.
            Assert.Equal(1, Scalar<int?>("SELECT QueryRelevancy FROM Dependency WHERE DependentPartId = @Id", g.OwnPart));
            Assert.Null(Scalar<int?>("SELECT QueryRelevancy FROM Dependency WHERE DependentPartId = @Id", g.OldOnlyPart));

            // The web service's repository on this test's connection, so that it sees the transaction's rows.
            var web = new WebserviceEntityRepository();
            // The repository's own connection is disposed and replaced by the test's, so its
            // queries run inside this test's transaction.
            web.Dispose();
            web.Db = _repo.Db;
            var infos = web.GetProjectInfosForAssemblies(new[] { g.Referenced.Id, g.OldOnly.Id }, new long[0]);
            // The unclaimed assembly is relevant through the latest version that uses it.
            var referenced = infos[g.Referenced.Id].Single();
            Assert.Equal(1, referenced.Id);
            Assert.Equal(RelevancyStatus.RelevantForQueries, referenced.RelevancyStatus);
            // The source reads as project name, branch name and "v" plus version, here taken from
            // Latest, whose Own part depends on Referenced.
            Assert.Equal(g.Project.Name + ", Main, v2.1.0.300", referenced.RelevancyStatusSource);
            var oldOnly = infos[g.OldOnly.Id].Single();
            Assert.Equal(RelevancyStatus.Cleanupable, oldOnly.RelevancyStatus);
            // OldOnly is reachable only through the cleanupable Old, so no relevant source is
            // reported.
            Assert.Null(oldOnly.RelevancyStatusSource);
            Assert.Equal("1.0.0.0", oldOnly.VersionString);
            // Referenced is linked only to the unclaimed version 1, and this check reports true
            // for its assembly name.
            Assert.True(web.CheckIfAssemblyOfTypeHasUnclaimedReferencedVersions(new TypeIdentifier(g.Referenced.Name, "N.Referenced")));

            g.Old.IsPinned = true;
            _repo.Update(g.Old);
            // Pinning Old and rebuilding again turns Cleanupable into NonCleanupable.
            Call("RebuildAssemblyRelevancyStatus");

            Assert.Equal(RelevancyStatus.NonCleanupable, reload(g.Old).RelevancyStatus);
        }

        [Fact]
        public void Cleanup_DeletesExpiredAndRequestedVersionsUnlessPinned()
        {
            var g = Build();
            // A second version in branch Other, both pinned and delete-requested, to show that
            // pinning outweighs a delete request.
            var pinned = Version(g.Other, "0.9.0.0", 30);
            pinned.IsPinned = pinned.DeleteRequested = true;
            _repo.Update(pinned);
            // OtherVersion is the latest of its branch, so it is removed only because of this
            // delete request.
            g.OtherVersion.DeleteRequested = true;
            _repo.Update(g.OtherVersion);

            // Rebuild first marks Old cleanupable with a retention start date, the state Cleanup
            // is then called on; with 0 retention days Old is already expired.
            Call("RebuildAssemblyRelevancyStatus");
            Call("Cleanup");

            Assert.Null(_repo.Find<ProjectVersionEntity, int>(g.Old.Id));
            Assert.Null(_repo.Find<ProjectVersionEntity, int>(g.OtherVersion.Id));
            Assert.NotNull(_repo.Find<ProjectVersionEntity, int>(pinned.Id));
            Assert.NotNull(_repo.Find<ProjectVersionEntity, int>(g.Latest.Id));
            // The seeded unclaimed version 1 survives cleanup.
            Assert.NotNull(_repo.Find<ProjectVersionEntity, int>(1));
            Assert.Null(_repo.Find<AssemblyEntity, long>(g.OldOnly.Id));
            // With Old and OtherVersion gone, Own keeps only its link to Latest, and OldOnly,
            // whose one version was Old, is deleted.
            Assert.Equal(new long[] { g.Latest.Id }, LinkedVersions(g.Own));
            Assert.True(Exists(g.OwnDependency));
        }
    }
}
