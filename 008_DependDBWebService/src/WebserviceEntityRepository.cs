/*
 * Answers dependency queries for the web service by running SQL through Dapper on the Db
 * connection and shaping the rows into entity graphs. Public methods resolve a type or its members
 * to database ids. They then build a WHERE clause whose table prefix and extra filter come from a
 * DependencyDirection, and run one 11-table join. Map wires the flat rows of that join into
 * DependencyEntity objects with their parts, assemblies, types, members, dependency type and
 * category. Indirect lookups feed the part ids of earlier results back in as an XML id list, and
 * the same XML list carries assembly ids for project-info lookups.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Dapper;
using DependDB.Database.Entities;
using DependDB.Database.Repositories;
using DependDB.Util;
using System.Data.Linq;
using DependDB.WebService.Interfaces;

namespace DependDB.WebService
{
    /// <summary>
    /// Adds web-service queries to EntityRepository; every query here goes through Db, which this
    /// class does not declare.
    /// </summary>
    public class WebserviceEntityRepository : EntityRepository, IWebserviceEntityRepository
    {
        /// <summary>
        /// Pairs a SQL WHERE fragment with the object whose properties Dapper binds to its @
        /// placeholders; GetDependencies splices the fragment into its join.
        /// </summary>
        private class Query
        {
            public string WhereExpression { get; set; }
            public QueryParameters Parameters { get; set; }
        }

        /// <summary>
        /// Holds what differs between the two search directions; with a private constructor, only
        /// the two static instances exist.
        /// </summary>
        private class DependencyDirection
        {
            /// <summary>
            /// Table-alias prefix: 'r' makes the type filter hit the referenced side (ra, rp), 'd'
            /// the dependent side (da, dp).
            /// </summary>
            public string SearchPrefix { get; private set; }
            /// <summary>
            /// Picks, from an already found dependency, the part id to follow in an indirect
            /// lookup.
            /// </summary>
            public Func<DependencyEntity, long> PartIdSelector { get; private set; }
            /// <summary>
            /// Dependency column matched against the followed ids, so Forward finds dependencies
            /// that reference a found dependent part, and Backward finds dependencies whose
            /// dependent part is a found referenced part.
            /// </summary>
            public string DependencyColumnName { get; private set; }
            /// <summary>
            /// Appended verbatim to the WHERE clause in BuildQuery, so it carries its own leading
            /// space and AND.
            /// </summary>
            public string AdditionalWhereClause { get; private set; }

            private DependencyDirection(string searchPrefix, Func<DependencyEntity, long> partIdSelector, string dependencyColumnName, string additionalWhereClause)
            {
                SearchPrefix = searchPrefix;
                PartIdSelector = partIdSelector;
                DependencyColumnName = dependencyColumnName;
                AdditionalWhereClause = additionalWhereClause;
            }

            public static readonly DependencyDirection Forward = new DependencyDirection("r", d => d.DependentPartId, "ReferencedPartId", "");
            public static readonly DependencyDirection Backward = new DependencyDirection("d", d => d.ReferencedPartId, "DependentPartId", " AND c.TraverseInBothDirections = 1");
        }

        private class QueryParameters
        {
            public string AssemblyName { get; set; }

            public int TypeId { get; set; }

            public IEnumerable<int> MemberIds { get; set; }

            public QueryParameters(string assemblyName, int typeId, IEnumerable<int> memberIds = null)
            {
                AssemblyName = assemblyName;
                TypeId = typeId;
                MemberIds = memberIds;
            }
        }

        /// <summary>
        /// Order matters: Dapper starts a new object at each column named Id, so these groups must
        /// follow s_types and Map's parameters.
        /// </summary>
        private const string c_selects = "d.*, rp.*, ra.*, rt.*, rm.*, dp.*, da.*, dt.*, dm.*, t.*, c.*";

        /// <summary>
        /// True when at least one project version in the branch named 'Unclaimed assemblies', with
        /// the status the database function marks as relevant for queries, contains an assembly of
        /// this name; only the assembly name of typeIdentifier is used.
        /// </summary>
        public bool CheckIfAssemblyOfTypeHasUnclaimedReferencedVersions(TypeIdentifier typeIdentifier)
        {
            var result = Db.Query<int>(
                @"SELECT COUNT(*)
        FROM ProjectBranch pb
        INNER JOIN ProjectVersion pv ON pv.ProjectBranchId = pb.Id
        INNER JOIN ProjectVersionAssembly pva ON pva.ProjectVersionId = pv.Id
        INNER JOIN Assembly a ON a.Id = pva.AssemblyId
        WHERE a.Name = @AssemblyName
        AND pb.Name = 'Unclaimed assemblies'
        AND pv.RelevancyStatus = dbo.RelevancyStatus_RelevantForQueries()",
                new { AssemblyName = typeIdentifier.AssemblyName }).First();
            return result > 0;

        }

        public IEnumerable<DependencyTypeEntity> GetDependencyTypesToTraverseIndirectly()
        {
            return
                Db.Query<DependencyTypeEntity>(
                    @"SELECT t.*
          FROM DependencyType t
            INNER JOIN DependencyCategory c ON t.Category = c.Id
          WHERE c.TraverseIndirectDependencies = 1");
        }

        /// <summary>
        /// Narrower than GetDependencyTypesToTraverseIndirectly: the category must also allow
        /// traversal in both directions.
        /// </summary>
        public IEnumerable<DependencyTypeEntity> GetDependencyTypesToTraverseIndirectlyAndInBothDirections()
        {
            return
                Db.Query<DependencyTypeEntity>(
                    @"SELECT t.*
          FROM DependencyType t
            INNER JOIN DependencyCategory c ON t.Category = c.Id
          WHERE c.TraverseIndirectDependencies = 1 AND c.TraverseInBothDirections = 1");
        }

        public IEnumerable<DependencyCategoryEntity> GetDependencyCategoriesForSummary()
        {
            return Db.Query<DependencyCategoryEntity>(
                    @"SELECT c.*
          FROM DependencyCategory c
          WHERE c.ShowDirectCountInSummary = 1 OR c.ShowIndirectCountInSummary = 1");
        }

        /// <summary>
        /// Matches on the hash and the full name together; SingleOrDefault throws if more than one
        /// row matches.
        /// </summary>
        private int? GetTypeIdByFullyQualifiedTypeName(TypeIdentifier typeIdentifier)
        {
            // Read as int?, so a type that is not in the database gives null, not 0.
            return Db.Query<int?>(
                @"SELECT t.Id
          FROM Type t
          WHERE t.FullyQualifiedTypeNameHash = @FullyQualifiedTypeNameHash 
            AND t.FullyQualifiedTypeName = @FullyQualifiedTypeName",
                new { typeIdentifier.FullyQualifiedTypeNameHash, typeIdentifier.FullyQualifiedTypeName })
            .SingleOrDefault();
        }

        /// <summary>
        /// Resolves a member by signature hash, signature and member type; null when no row
        /// matches, and an exception when several do.
        /// </summary>
        private int? GetMemberId(MemberIdentifier memberIdentifier)
        {
            return Db.Query<int?>(
                @"SELECT m.Id
          FROM Member m
          WHERE m.MemberSignatureHash = @MemberSignatureHash 
            AND m.MemberSignature = @MemberSignature
            AND m.MemberType = @MemberType",
                new { memberIdentifier.MemberSignatureHash, memberIdentifier.MemberSignature, memberIdentifier.MemberType })
            .SingleOrDefault();
        }

        /// <summary>
        /// A null memberIdentifiers searches the whole type, with or without its members per
        /// includeMembersInSearch. A non-null list restricts the search to those members and
        /// ignores includeMembersInSearch. An unknown type yields an empty sequence.
        /// </summary>
        public IEnumerable<DependencyEntity> GetForwardDependencies(TypeIdentifier typeIdentifier, IEnumerable<MemberIdentifier> memberIdentifiers,
            bool includeMembersInSearch)
        {
            var query = memberIdentifiers == null
                ? BuildQuery(typeIdentifier, includeMembersInSearch, DependencyDirection.Forward)
                : BuildQuery(typeIdentifier, memberIdentifiers, DependencyDirection.Forward);

            return GetDependencies(query);
        }

        /// <summary>
        /// One step further from earlier results: each dependency's DependentPartId is looked up as
        /// the ReferencedPartId of other dependencies.
        /// </summary>
        public IEnumerable<DependencyEntity> GetForwardDependencies(IEnumerable<DependencyEntity> dependencies)
        {
            return GetIndirectDependencies(dependencies, DependencyDirection.Forward);
        }

        /// <summary>
        /// Steps the other way: each ReferencedPartId is looked up as the DependentPartId of
        /// further dependencies.
        /// </summary>
        public IEnumerable<DependencyEntity> GetBackwardDependencies(IEnumerable<DependencyEntity> dependencies)
        {
            return GetIndirectDependencies(dependencies, DependencyDirection.Backward);
        }

        /// <summary>
        /// Maps assembly ids to project versions. Ids in queryAssemblyIds keep every row,
        /// irrelevant ones included. Ids only in otherAssemblyIds keep only rows whose status is
        /// not Irrelevant. An assembly left with no rows gets no key.
        /// </summary>
        public IDictionary<long, IEnumerable<ProjectInfoEntity>> GetProjectInfosForAssemblies(IEnumerable<long> queryAssemblyIds, IEnumerable<long> otherAssemblyIds)
        {
            var querySet = new HashSet<long>(queryAssemblyIds);
            var assemblySet = new HashSet<long>(otherAssemblyIds);
            // An id in both lists counts once and is treated as a query id by the filter below.
            var allIds = querySet.Union(assemblySet).Distinct();

            var xml = SerializeListToXmlString(allIds);

            // No ids at all: skip the database and return an empty map.
            if (xml == null)
                return new Dictionary<long, IEnumerable<ProjectInfoEntity>>();

            // CreateTableFromXmlList turns the XML into a joinable table, and the left join adds
            // the project version named by RelevancyStatusSourceProjectVersion, if any. For
            // example, query ids {1} and other ids {2}, with assembly 1 having rows and assembly 2
            // having only Irrelevant ones, give a dictionary keyed by 1 only.
            return Db.Query(
                    @"SELECT DISTINCT 
                  x.Id as ""AssemblyId"", ap.ProjectVersionId as ""Id"", ap.ProjectName as ""ProjectName"", ap.BranchName as ""ProjectBranch"", ap.Version as ""ProjectVersion"", ap.SourceControlUrl as ""SourceControlUrl"", ap.RelevancyStatus as ""RelevancyStatus"",
                  sp.ProjectName as ""SourceProjectName"", sp.BranchName as ""SourceBranchName"", sp.VersionString as ""SourceVersionString""
                FROM AssemblyProjectInfoView ap
                  INNER JOIN CreateTableFromXmlList(@AssemblyIds) AS x ON ap.AssemblyId = x.Id
                  LEFT OUTER JOIN ProjectInfoView sp ON sp.ProjectVersionId = ap.RelevancyStatusSourceProjectVersion",
                    new { AssemblyIds = xml })
                        .Select(d =>
                        {
                            long assemblyId = (long)d.AssemblyId;
                            // A NULL status reads as Irrelevant. RelevancyStatusSource stays null
                            // without a source project name; otherwise project Core, branch main,
                            // version 2.1 gives "Core, main, v2.1".
                            var projectInfo = new ProjectInfoEntity
                            {
                                Id = d.Id,
                                Project = d.ProjectName,
                                Branch = d.ProjectBranch,
                                Version = d.ProjectVersion,
                                SourceControlUrl = d.SourceControlUrl,
                                RelevancyStatus = d.RelevancyStatus == null ? RelevancyStatus.Irrelevant : (RelevancyStatus)d.RelevancyStatus,
                                RelevancyStatusSource = String.IsNullOrEmpty((string)d.SourceProjectName) ? null :
                                    String.Format("{0}, {1}, v{2}", d.SourceProjectName, d.SourceBranchName, d.SourceVersionString)
                            };
                            return new
                            {
                                assemblyId,
                                projectInfo
                            };
                        })
                        .Where(d => querySet.Contains(d.assemblyId) || d.projectInfo.RelevancyStatus != RelevancyStatus.Irrelevant)
                        .GroupBy(d => d.assemblyId, d => d.projectInfo)
                        .ToDictionary(d => d.Key, d => d.AsEnumerable());
        }

        /// <summary>
        /// Shared by both indirect lookups: the direction supplies the part id taken from each
        /// input and the Dependency column it must equal. Only rows with a non-null QueryRelevancy
        /// are returned.
        /// </summary>
        private IEnumerable<DependencyEntity> GetIndirectDependencies(IEnumerable<DependencyEntity> dependencies,
            DependencyDirection direction)
        {
            // An empty input gives null XML, so no query runs and the result is empty.
            var xml = SerializePartIdsToXmlString(dependencies, d => direction.PartIdSelector(d));
            if (xml == null)
                return Enumerable.Empty<DependencyEntity>();

            // Same joins and column order as GetDependencies, so s_types and Map apply unchanged;
            // the formatted column name comes only from the two fixed direction instances.
            return
                Db.Query(
                        string.Format(
                            @"SELECT {0}
                            FROM Dependency d
                              INNER JOIN CreateTableFromXmlList(@PartIds) AS x ON d.{1} = x.Id 

                              INNER JOIN DependencyPart rp ON d.ReferencedPartId = rp.Id
                              INNER JOIN Assembly ra ON rp.AssemblyId = ra.Id
                              LEFT OUTER JOIN Type rt ON rp.TypeId = rt.Id
                              LEFT OUTER JOIN Member rm ON rp.MemberId = rm.Id

                              INNER JOIN DependencyPart dp ON d.DependentPartId = dp.Id 
                              INNER JOIN Assembly da ON dp.AssemblyId = da.Id
                              LEFT OUTER JOIN Type dt ON dp.TypeId = dt.Id
                              LEFT OUTER JOIN Member dm ON dp.MemberId = dm.Id

                              INNER JOIN DependencyType t ON d.DependencyTypeId = t.Id
                              INNER JOIN DependencyCategory c ON t.Category = c.Id
                            WHERE d.QueryRelevancy IS NOT NULL", c_selects, direction.DependencyColumnName), s_types, Map,
                        new {PartIds = xml}, splitOn: "Id");
        }

        /// <summary>
        /// The 11 row types for Dapper's multi-map, in the order of c_selects and of Map's parameters.
        /// </summary>
        private static readonly Type[] s_types = { typeof(DependencyEntity), typeof(DependencyPartEntity), typeof(AssemblyEntity), typeof(TypeEntity), typeof(MemberEntity),
            typeof(DependencyPartEntity), typeof(AssemblyEntity), typeof(TypeEntity), typeof(MemberEntity), typeof(DependencyTypeEntity), typeof(DependencyCategoryEntity) };

        /// <summary>
        /// With a type array, Dapper's multi-map callback receives each row's objects as an array;
        /// the positional casts follow s_types.
        /// </summary>
        private static DependencyEntity Map(object[] o)
        {
            return Map((DependencyEntity)o[0], (DependencyPartEntity)o[1], (AssemblyEntity)o[2], (TypeEntity)o[3], (MemberEntity)o[4],
                (DependencyPartEntity)o[5], (AssemblyEntity)o[6], (TypeEntity)o[7], (MemberEntity)o[8], (DependencyTypeEntity)o[9], (DependencyCategoryEntity)o[10]);
        }

        /// <summary>
        /// Builds one DependencyEntity per row; a part or type that appears in several rows arrives
        /// as a separate object each time.
        /// </summary>
        private static DependencyEntity Map(DependencyEntity d, DependencyPartEntity rp, AssemblyEntity ra, TypeEntity rt, MemberEntity rm, DependencyPartEntity dp, AssemblyEntity da, TypeEntity dt, MemberEntity dm, DependencyTypeEntity t, DependencyCategoryEntity c)
        {
            rp.Assembly = ra;
            rp.Type = rt;
            rp.Member = rm;
            d.ReferencedPart = rp;

            dp.Assembly = da;
            dp.Type = dt;
            dp.Member = dm;
            d.DependentPart = dp;

            t.DependencyCategory = c;
            d.DependencyType = t;
            return d;
        }

        /// <summary>
        /// Same dispatch as GetForwardDependencies, but filters the dependent side and, through
        /// Backward, keeps only categories that allow traversal in both directions.
        /// </summary>
        public IEnumerable<DependencyEntity> GetBackwardDependencies(TypeIdentifier typeIdentifier, IEnumerable<MemberIdentifier> memberIdentifiers, bool includeMembersInSearch)
        {
            var query = memberIdentifiers == null
                ? BuildQuery(typeIdentifier, includeMembersInSearch, DependencyDirection.Backward)
                : BuildQuery(typeIdentifier, memberIdentifiers, DependencyDirection.Backward);

            return GetDependencies(query);
        }

        /// <summary>
        /// A null query means the type was not found: the result is empty and the database is not
        /// touched. Otherwise the WHERE text from BuildQuery is inserted as is, and Dapper binds
        /// query.Parameters.
        /// </summary>
        private IEnumerable<DependencyEntity> GetDependencies(Query query)
        {
            if (query == null)
                return Enumerable.Empty<DependencyEntity>();

            return
                Db.Query(
                        string.Format(
                          @"SELECT {0}                            
                          FROM Dependency d
                            INNER JOIN DependencyPart rp ON d.ReferencedPartId = rp.Id
                            INNER JOIN Assembly ra ON rp.AssemblyId = ra.Id
                            LEFT OUTER JOIN Type rt ON rp.TypeId = rt.Id
                            LEFT OUTER JOIN Member rm ON rp.MemberId = rm.Id

                            INNER JOIN DependencyPart dp ON d.DependentPartId = dp.Id 
                            INNER JOIN Assembly da ON dp.AssemblyId = da.Id
                            LEFT OUTER JOIN Type dt ON dp.TypeId = dt.Id
                            LEFT OUTER JOIN Member dm ON dp.MemberId = dm.Id

                            INNER JOIN DependencyType t ON d.DependencyTypeId = t.Id
                            INNER JOIN DependencyCategory c ON t.Category = c.Id
                          WHERE {1}", c_selects, query.WhereExpression), s_types, Map, query.Parameters, splitOn: "Id");
        }

        private Query BuildQuery(TypeIdentifier typeIdentifier, bool includeMembersInSearch, DependencyDirection direction)
        {
            var typeId = GetTypeIdByFullyQualifiedTypeName(typeIdentifier);
            if (typeId == null)
                return null;

            return new Query
            {
                WhereExpression = string.Format(includeMembersInSearch 
                    ? "d.QueryRelevancy IS NOT NULL AND {0}a.Name = @AssemblyName AND {0}p.TypeId = @TypeId{1}" 
                    : "d.QueryRelevancy IS NOT NULL AND {0}a.Name = @AssemblyName AND {0}p.TypeId = @TypeId AND {0}p.MemberId IS NULL{1}", 
                direction.SearchPrefix, direction.AdditionalWhereClause),
                Parameters = new QueryParameters(typeIdentifier.AssemblyName, typeId.Value)
            };
        }

        private Query BuildQuery(TypeIdentifier typeIdentifier, IEnumerable<MemberIdentifier> memberIdentifiers, DependencyDirection direction)
        {
            // One query per identifier, and identifiers not found are dropped: three identifiers
            // with one unknown leave two ids.
            var memberIds = memberIdentifiers.Select(GetMemberId).Where(i => i.HasValue).Select(i => i.Value).ToArray();
            // Passing true leaves out the MemberId IS NULL test, which would contradict the member
            // filter appended below; an unknown type still yields null.
            var query = BuildQuery(typeIdentifier, true, direction);
            if (query == null)
                return null;

            // Dapper passes the @MemberIds list as one array parameter.
            query.WhereExpression += string.Format(" AND {0}p.MemberId = ANY(@MemberIds)", direction.SearchPrefix);
            // The parameters object comes from BuildQuery without member ids, so they are set
            // here.
            query.Parameters.MemberIds = memberIds;
            return query;
        }

        /// <summary>
        /// Takes one part id per dependency, for example DependentPartId for Forward.
        /// </summary>
        private static string SerializePartIdsToXmlString(IEnumerable<DependencyEntity> dependencies,
            Func<DependencyEntity, long> idSelector)
        {
            return SerializeListToXmlString(dependencies.Select(idSelector));
        }

        /// <summary>
        /// Returns null instead of XML when IsNullOrEmpty holds, and callers test for null to skip
        /// their query. Otherwise ids 5 and 7 give an L element holding V elements 5 and 7, the
        /// form passed to CreateTableFromXmlList.
        /// </summary>
        private static string SerializeListToXmlString<T>(IEnumerable<T> ids)
        {
            if (ids.IsNullOrEmpty())
                return null;

            return
                new XElement("L").AddRange(ids.Select(i => new XElement("V", i)))
                .ToString();
        }
    }
}
