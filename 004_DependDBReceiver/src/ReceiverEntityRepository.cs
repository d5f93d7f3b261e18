/*
 * Layers in-memory caches over Dapper database access for received assembly and dependency data.
 * Find first asks FindLocal, then queries the database only when DatabaseLookupNecessary allows
 * it; rows found there go into a per-type selected cache, and FindOrInsert puts new rows into a
 * per-type inserted cache. RegisterAssemblies sorts assemblies into analyzed and referenced sets
 * and reloads the dependency parts of the analyzed ones, while SubmitChanges clears both sets. The
 * constructor must set up the per-type caches and load all dependency types before any lookup
 * runs. The remaining methods call stored procedures, SQL or a database function to decide which
 * project owns an assembly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DependDB.Database;
using DependDB.Database.Entities;
using DependDB.Database.Repositories;
using DependDB.Util;
using DependDB.Xml.Enums;
using Dapper;

namespace DependDB.Receiver
{
    public partial class ReceiverEntityRepository : EntityRepository, IReceiverEntityRepository
    {
        /// <summary>
        /// Maps each analyzed assembly to the dependency parts loaded for it. Null until the first
        /// RegisterAssemblies call, which rebuilds it from scratch.
        /// </summary>
        private Dictionary<AssemblyEntity, EntityBaseKeyedCollection<DependencyPartEntity>> _dependencyPartCache;
        /// <summary>
        /// Every dependency type keyed by Name, loaded once in the constructor, so dependency types
        /// never need a database lookup.
        /// </summary>
        private Dictionary<string, DependencyTypeEntity> _dependencyTypeCache;
        /// <summary>
        /// Membership is decided by EntityComparer rather than by reference, so two instances
        /// describing the same assembly count as one.
        /// </summary>
        private readonly HashSet<AssemblyEntity> _analyzedAssemblies = new HashSet<AssemblyEntity>(new EntityComparer());
        private readonly Dictionary<Type, int> _databaseLookupCounterTable = new Dictionary<Type, int>();
        private readonly Stopwatch _databaseStopwatch = new Stopwatch();
        /// <summary>
        /// Keys are the entity types registered by ResetDatabaseCaches; GetInsertContainer throws
        /// for any other type.
        /// </summary>
        private readonly Dictionary<Type, EntityBaseKeyedCollection<IEntityBase>> _insertedCache = new Dictionary<Type, EntityBaseKeyedCollection<IEntityBase>>();
        private readonly Stopwatch _localStopwatch = new Stopwatch();
        private readonly HashSet<AssemblyEntity> _referencedAssemblies = new HashSet<AssemblyEntity>(new EntityComparer());
        private readonly Dictionary<Type, EntityBaseKeyedCollection<IEntityBase>> _selectedCache = new Dictionary<Type, EntityBaseKeyedCollection<IEntityBase>>();

        /// <summary>
        /// Order matters: the caches exist before BuildDependencyTypeCache runs its query, and a
        /// database connection is needed during construction.
        /// </summary>
        public ReceiverEntityRepository(string connectionString = null) : base(connectionString)
        {
            ResetDatabaseCaches();
            BuildDependencyTypeCache();
        }

        /// <summary>
        /// Counts every FindInDatabase call, whether or not a row was found.
        /// </summary>
        public int DatabaseLookupCounter { get; private set; }
        public int LocalLookupCounter { get; private set; }
        /// <summary>
        /// Start and Stop are called without a reset, so the elapsed time adds up across all
        /// database lookups.
        /// </summary>
        public Stopwatch DatabaseStopwatch { get { return _databaseStopwatch; } }
        public Stopwatch LocalStopwatch { get { return _localStopwatch; } }
        public Dictionary<Type, int> DatabaseLookupCounterTable { get { return _databaseLookupCounterTable; } }


        public void RebuildHelperTables()
        {
            // The relevancy data that the web service's queries read is rebuilt by the database.
            Db.Execute("RebuildAssemblyRelevancyStatus", commandType: System.Data.CommandType.StoredProcedure);
        }

        public void DeleteProjectAssemblyAssociations(int id)
        {
            Db.Execute("DeleteProjectAssemblyAssociations", new { Id = id }, commandType: System.Data.CommandType.StoredProcedure);
        }

        /// <summary>
        /// True only if the assembly has at least one ProjectVersionAssembly row and every row
        /// points to version ID 1 or to the project's matching unclaimed version. For example, rows
        /// for versions {1, 57}, where 57 is that version, give true; {1, 12} gives false; no rows
        /// gives false.
        /// </summary>
        public bool IsUnclaimedAssembly(ProjectEntity project, AssemblyEntity assembly)
        {
            ProjectVersionAssemblyEntity[] projectVersionAssemblies = Db.Query<ProjectVersionAssemblyEntity>("SELECT * FROM ProjectVersionAssembly WHERE AssemblyID = @AssemblyID", new { AssemblyID = assembly.Id }).ToArray();
            // Find never inserts. If the branch or the version for this assembly version is
            // missing, only version ID 1 counts as unclaimed.
            var branch = Find(new ProjectBranchEntity { Project = project, Name = "Unclaimed assemblies" });
            if (branch != null)
            {
                var projectVersion = Find(new ProjectVersionEntity { ProjectBranch = branch, Version = VersionSerializer.ToBinary(assembly.Version) });
                if (projectVersion != null)
                {
                    return projectVersionAssemblies.Any() && projectVersionAssemblies.All(pva => pva.ProjectVersionId == 1 || pva.ProjectVersionId == projectVersion.Id);
                }
            }
            return projectVersionAssemblies.Any() && projectVersionAssemblies.All(pva => pva.ProjectVersionId == 1);
        }

        public void DeleteDependenciesByDependentAssembly(long id)
        {
            Db.Execute("DeleteDependenciesByDependentAssembly", new { AssemblyId = id }, commandType: System.Data.CommandType.StoredProcedure);
        }

        /// <summary>
        /// Matches on name, culture and public key token, ignoring version, so every version of the
        /// assembly counts. Dapper binds the three parameters from the assembly's properties.
        /// </summary>
        public ProjectEntity[] GetPossibleOwnerProjectsForAssembly(AssemblyEntity assembly)
        {
            return Db.Query<ProjectEntity>(@"SELECT DISTINCT p.*
          FROM ProjectVersionAssembly pva
            INNER JOIN Assembly a ON pva.AssemblyID = a.ID

            INNER JOIN ProjectVersion pv ON pva.ProjectVersionID = pv.ID
            INNER JOIN ProjectBranch pb ON pv.ProjectBranchID = pb.ID
            INNER JOIN Project p ON pb.ProjectID = p.ID
          WHERE 
            a.Name = @Name AND 
            a.Culture = @Culture AND
            a.PublicKeyToken = @PublicKeyToken AND
            p.AutoClaimAssemblies = 1", assembly).ToArray();
        }

        /// <summary>
        /// Creates the branch and the version if they are missing. The version is keyed by its
        /// binary form, so one assembly version always maps to the same ProjectVersion.
        /// </summary>
        public ProjectVersionEntity GetVersionForUnclaimedAssemblies(ProjectEntity possibleOwner, AssemblyEntity assembly)
        {
            // Both FindOrInsert calls overwrite LastFindOrInsertResult, so afterward it reflects
            // only the version lookup.
            var branch = FindOrInsert(new ProjectBranchEntity { Project = possibleOwner, Name = "Unclaimed assemblies" });
            return FindOrInsert(new ProjectVersionEntity { ProjectBranch = branch, Version = VersionSerializer.ToBinary(assembly.Version) });
        }

        public ProjectVersionEntity GetVersionForUnclaimedAssemblies()
        {
            // Single throws if no row with ID 1 exists.
            return Db.Query<ProjectVersionEntity>("SELECT * FROM ProjectVersion WHERE ID = 1").Single();
        }

        public void DeleteProjectVersionAssemblyByAssemblyId(long assemblyId)
        {
            Db.Execute("DELETE FROM ProjectVersionAssembly WHERE AssemblyID = @AssemblyID", new { AssemblyID = assemblyId });
        }

        public bool ProjectVersionIsLatestInBranch(int projectVersionId)
        {
            return Db.Query<bool>("SELECT dbo.ProjectVersionIsLatestInBranch(@projectVersionId)", new { projectVersionId }).Single();
        }

        /// <summary>
        /// Clears only the analyzed and referenced sets; the inserted and selected caches and the
        /// database are not touched.
        /// </summary>
        public void SubmitChanges()
        {
            Reset();
        }

        /// <summary>
        /// Sets build up over repeated calls until SubmitChanges, and each call reloads dependency
        /// parts for every analyzed assembly so far.
        /// </summary>
        public void RegisterAssemblies(IEnumerable<AssemblyEntity> assemblies)
        {
            ArgumentUtility.CheckNotNull("assemblies", assemblies);

            foreach (AssemblyEntity assembly in assemblies)
            {
                // OwnProject assemblies are the ones being analyzed. Every other origin is treated as
                // referenced, which affects dependency lookups in DatabaseLookupNecessary.
                if (assembly.Origin == AssemblyOrigin.OwnProject)
                {
                    _analyzedAssemblies.Add(assembly);
                }
                else
                {
                    _referencedAssemblies.Add(assembly);
                }
            }

            // One query per analyzed assembly, by its Id; an assembly with no stored parts gets an
            // empty collection.
            BuildDependencyPartCache();
        }

        public T Find<T>(T entity) where T : EntityBase<T>
        {
            ArgumentUtility.CheckNotNull("entity", entity);

            T result = FindLocal(entity);

            // A local miss is final when DatabaseLookupNecessary returns false, and the result is
            // null.
            if (result == null && DatabaseLookupNecessary<T>(entity))
            {
                result = FindInDatabase(entity);
            }

            return result;
        }

        /// <summary>
        /// On a miss the passed instance itself is inserted and returned, with its Id set by Insert
        /// when it has an int or long key.
        /// </summary>
        public T FindOrInsert<T>(T entity) where T : EntityBase<T>
        {
            ArgumentUtility.CheckNotNull("entity", entity);
            T dbEntity = Find(entity);
            if (dbEntity != null)
            {
                LastFindOrInsertResult = FindOrInsertResult.Find;
                return dbEntity;
            }

            Insert(entity);
            LastFindOrInsertResult = FindOrInsertResult.Insert;
            return entity;
        }

        public FindOrInsertResult LastFindOrInsertResult { get; private set; }


        /// <summary>
        /// The statement comes from the runtime type and is bound to the entity's properties.
        /// Cached copies are not removed.
        /// </summary>
        public void Delete<T>(T entity) where T : EntityBase<T>
        {
            Db.Execute(StatementGenerator.GenerateDelete(entity.GetType()), entity);
        }

        private void BuildDependencyTypeCache()
        {
            // ToDictionary throws if two dependency types share a name.
            _dependencyTypeCache = Db.Query<DependencyTypeEntity>("SELECT * FROM DependencyType").ToDictionary(t => t.Name);
        }

        private void Reset()
        {
            _analyzedAssemblies.Clear();
            _referencedAssemblies.Clear();
        }

        /// <summary>
        /// Keyed by the static type T, not the runtime type; throws KeyNotFoundException for types
        /// not registered in ResetDatabaseCaches.
        /// </summary>
        private EntityBaseKeyedCollection<IEntityBase> GetInsertContainer<T>() where T : EntityBase<T>
        {
            return _insertedCache[typeof (T)];
        }

        private EntityBaseKeyedCollection<IEntityBase> GetSelectContainer<T>() where T : EntityBase<T>
        {
            return _selectedCache[typeof (T)];
        }

        /// <summary>
        /// Registers the same nine entity types in both caches, emptying any earlier contents.
        /// </summary>
        private void ResetDatabaseCaches()
        {
            _insertedCache.Clear();
            _insertedCache.Add(typeof(ProjectEntity), new EntityBaseKeyedCollection<IEntityBase>());
            _insertedCache.Add(typeof(ProjectBranchEntity), new EntityBaseKeyedCollection<IEntityBase>());
            _insertedCache.Add(typeof(ProjectVersionEntity), new EntityBaseKeyedCollection<IEntityBase>());
            _insertedCache.Add(typeof(AssemblyEntity), new EntityBaseKeyedCollection<IEntityBase>());
            _insertedCache.Add(typeof(ProjectVersionAssemblyEntity), new EntityBaseKeyedCollection<IEntityBase>());
            _insertedCache.Add(typeof(DependencyEntity), new EntityBaseKeyedCollection<IEntityBase>());
            _insertedCache.Add(typeof(DependencyPartEntity), new EntityBaseKeyedCollection<IEntityBase>());
            _insertedCache.Add(typeof(TypeEntity), new EntityBaseKeyedCollection<IEntityBase>());
            _insertedCache.Add(typeof(MemberEntity), new EntityBaseKeyedCollection<IEntityBase>());

            _selectedCache.Clear();
            _selectedCache.Add(typeof(ProjectEntity), new EntityBaseKeyedCollection<IEntityBase>());
            _selectedCache.Add(typeof(ProjectBranchEntity), new EntityBaseKeyedCollection<IEntityBase>());
            _selectedCache.Add(typeof(ProjectVersionEntity), new EntityBaseKeyedCollection<IEntityBase>());
            _selectedCache.Add(typeof(AssemblyEntity), new EntityBaseKeyedCollection<IEntityBase>());
            _selectedCache.Add(typeof(ProjectVersionAssemblyEntity), new EntityBaseKeyedCollection<IEntityBase>());
            _selectedCache.Add(typeof(DependencyEntity), new EntityBaseKeyedCollection<IEntityBase>());
            _selectedCache.Add(typeof(DependencyPartEntity), new EntityBaseKeyedCollection<IEntityBase>());
            _selectedCache.Add(typeof(TypeEntity), new EntityBaseKeyedCollection<IEntityBase>());
            _selectedCache.Add(typeof(MemberEntity), new EntityBaseKeyedCollection<IEntityBase>());
        }

        private void BuildDependencyPartCache()
        {
            _dependencyPartCache = new Dictionary<AssemblyEntity, EntityBaseKeyedCollection<DependencyPartEntity>>();

            foreach (AssemblyEntity assembly in _analyzedAssemblies)
            {
                var ec = new EntityBaseKeyedCollection<DependencyPartEntity>();

                // Multi-mapping splits the row at each Id column into part, assembly, type and
                // member. Because of the outer joins, Type or Member is null when the part has
                // none.
                var result = Db.Query<DependencyPartEntity, AssemblyEntity, TypeEntity, MemberEntity, DependencyPartEntity>(
                    @"SELECT p.*, a.*, t.*, m.*
            FROM DependencyPart p
              INNER JOIN Assembly a ON p.AssemblyID = a.ID
              LEFT OUTER JOIN Type t ON p.TypeID = t.ID
              LEFT OUTER JOIN Member m ON p.MemberID = m.ID
            WHERE AssemblyId = @AssemblyId", (p, a, t, m) =>
                    {
                        p.Assembly = a;
                        p.Type = t;
                        p.Member = m;
                        return p;
                    }, new {@AssemblyId = assembly.Id}, splitOn: "Id");

                foreach (var dependencyPart in result)
                {
                    ec.Add(dependencyPart);
                }
                
                // This dictionary uses default AssemblyEntity equality, unlike the analyzed set,
                // which uses EntityComparer.
                _dependencyPartCache.Add(assembly, ec);
            }
        }




        /// <summary>
        /// Dependencies are searched in the database only when the dependent part belongs to a
        /// referenced assembly or the type's category is "Mixin". For example, a "Static"
        /// dependency from an OwnProject assembly gives false. Dependency types never are, parts
        /// only when their assembly's Id is nonzero, and every other type always is.
        /// </summary>
        private bool DatabaseLookupNecessary<T>(T entity) where T : EntityBase<T>
        {
            if (entity is DependencyEntity)
            {
                return (_referencedAssemblies.Contains((entity as DependencyEntity).DependentPart.Assembly)
                        || (entity as DependencyEntity).DependencyType.Category == "Mixin");                
            }

            if (entity is DependencyTypeEntity)
            {
                return false;
            }
            
            if (entity is DependencyPartEntity)
            {
                // An Id of 0 is the default before Insert assigns one, so no stored part can point
                // to that assembly yet.
                return (entity as DependencyPartEntity).Assembly.Id != 0;
            }

            return true;
        }

        private T FindInDatabase<T>(T entity) where T : EntityBase<T>
        {
            DatabaseStopwatch.Start();
         
            DatabaseLookupCounter++;
            Type t = entity.GetType();
            if (DatabaseLookupCounterTable.ContainsKey(t))
            {
                DatabaseLookupCounterTable[t]++;
            }
            else
            {
                DatabaseLookupCounterTable.Add(t, 1);
            }

            // The table name is the runtime type name without "Entity", e.g. ProjectVersionEntity
            // becomes ProjectVersion. SingleOrDefault throws when more than one row matches.
            T result = Db.Query<T>(string.Format("SELECT * FROM {0} WHERE {1}", t.Name.Replace("Entity", ""), entity.GetWhereClause()), entity.GetWhereParameters()).SingleOrDefault();
            if (result != null)
            {
                // The row carries only database columns, so the probe's other properties are
                // copied onto it before it is cached and returned.
                result.CopyNonDbProperties(entity);
                GetSelectContainer<T>().Add(result);
            }

            DatabaseStopwatch.Stop();
            return result;
        }

        private void Insert<T>(T entity) where T : EntityBase<T>
        {

            // The generated insert returns the new identity as a decimal, which is cast to the key
            // type.
            if (entity is KeyedEntity<T, int>)
            {
                var keyedEntity = entity as KeyedEntity<T, int>;
                keyedEntity.Id = (int)Db.Query<decimal>(StatementGenerator.GenerateInsert<T>(), entity).Single();
            }
            else if (entity is KeyedEntity<T, long>)
            {
                var keyedEntity = entity as KeyedEntity<T, long>;
                keyedEntity.Id = (long)Db.Query<decimal>(StatementGenerator.GenerateInsert<T>(), entity).Single();
            }
            else
            {
                // Entities with neither an int nor a long key are inserted without reading back an
                // identity.
                Db.Execute(StatementGenerator.GenerateInsert<T>(), entity);
            }

            // Cached only after the Id has been assigned.
            GetInsertContainer<T>().Add(entity);
        }
    }
}
