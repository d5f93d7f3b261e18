/*
 * Declares the entity repository the receiver writes through. It finds or inserts entities and
 * exposes the outcome of the last FindOrInsert. It also deletes entities, registers assemblies,
 * rebuilds helper tables and submits changes. It offers counters and stopwatches for database
 * versus local lookups, and queries on projects, versions and unclaimed assemblies.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Collections;

using DependDB.Database;
using DependDB.Database.Entities;
using DependDB.Database.Repositories;

namespace DependDB.Receiver
{
  /// <summary>
  /// The two outcomes a FindOrInsert call can report through LastFindOrInsertResult.
  /// </summary>
  public enum FindOrInsertResult
  {
    Find,
    Insert
  }
 
  public interface IReceiverEntityRepository
      : IEntityRepository, IDisposable
  {
    T Find<T>(T entity) where T : EntityBase<T>;
    
    T FindOrInsert<T>(T entity) where T : EntityBase<T>;
    
    FindOrInsertResult LastFindOrInsertResult { get; }

    void Delete<T>(T entity)  where T : EntityBase<T>;
    void RegisterAssemblies(IEnumerable<AssemblyEntity> assemblies);
    void RebuildHelperTables();
    void SubmitChanges();

    /// <summary>
    /// Lookup statistics are split between database and local sources, with per-type database
    /// counts in DatabaseLookupCounterTable.
    /// </summary>
    int DatabaseLookupCounter { get; }
    int LocalLookupCounter { get; }
    Stopwatch DatabaseStopwatch { get; }
    Stopwatch LocalStopwatch { get; }
    Dictionary<Type, int> DatabaseLookupCounterTable { get; }


    void DeleteProjectAssemblyAssociations(int id);

    bool IsUnclaimedAssembly(ProjectEntity project, AssemblyEntity assembly);
    
    void DeleteDependenciesByDependentAssembly(long id);

    ProjectEntity[] GetPossibleOwnerProjectsForAssembly(AssemblyEntity assembly);

    ProjectVersionEntity GetVersionForUnclaimedAssemblies(ProjectEntity possibleOwner, AssemblyEntity assembly);
    
    ProjectVersionEntity GetVersionForUnclaimedAssemblies();

    void DeleteProjectVersionAssemblyByAssemblyId(long assemblyId);

    bool ProjectVersionIsLatestInBranch(int projectVersionId);
  }
}
