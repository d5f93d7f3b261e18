/*
 * Builds the WsTest dependency graph in the database for the web service tests and removes it
 * again on Dispose. The constructor first clears rows left by any earlier run, then inserts each
 * dependency edge. Part creates part rows on first use, along with the project, branch, version,
 * assembly, type and member rows they need. It caches the new ids and entities in three
 * dictionaries, so each row is written only once. The stored procedure runs once, after every edge
 * is in, and Delete removes all test rows by name pattern.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using DependDB.Database.Entities;
using DependDB.Database.Repositories;
using DependDB.Util;
using DependDB.Xml;
using DependDB.Xml.Enums;

namespace DependDB.Tests.WebService
{
  /// <summary>
  /// Rows the web service queries, written through the 018 entities and repository as the receiver
  /// writes them, then made visible by RebuildAssemblyRelevancyStatus. One project (branch trunk,
  /// version 1.0) per assembly WsTest.X, which holds type WsTest.X.*. Dependencies (dependent -> referenced):
  ///   App.Derived -> Lib.Base              Inheritance (traversed, both directions)
  ///   App.Derived.WsTestRun() -> Lib.Base.WsTestDo()   MethodCall (Usage: not traversed)
  ///   Plugin.MoreDerived -> App.Derived    Inheritance
  ///   Plugin.User -> App.Derived           Instantiation
  ///   Deep.Deepest -> Plugin.MoreDerived   Inheritance
  ///   Deep.Deepest -> Plugin.User          Instantiation
  ///   Ext.Last -> Deep.Deepest             Inheritance
  ///   Deep.Deepest -> Ext.Last             Inheritance (closes a cycle below the first level)
  /// </summary>
  public class WebServiceData : IDisposable
  {
    /// <summary>
    /// Member signature expected for "Lib.Base WsTestDo", built from a Method named WsTestDo with
    /// type System.Void. The tests use it both to request and to identify that member.
    /// </summary>
    public const string Do = "System.Void WsTestDo()";

    /// <summary>
    /// Keyed by assembly name, such as "WsTest.App". One project chain and one assembly are created
    /// per key.
    /// </summary>
    private readonly Dictionary<string, long> _assemblyIds = new Dictionary<string, long>();
    /// <summary>
    /// Keyed by full type name, so a type part and a method part of the same type share one
    /// TypeEntity row.
    /// </summary>
    private readonly Dictionary<string, TypeEntity> _types = new Dictionary<string, TypeEntity>();
    /// <summary>
    /// Keyed by the name passed to add, such as "Deep.Deepest" or "App.Derived WsTestRun".
    /// </summary>
    private readonly Dictionary<string, long> _partIds = new Dictionary<string, long>();

    public WebServiceData ()
    {
      Delete();
      using (var repo = new EditEntityRepository())
      {
        // Maps dependency type names to ids; a name missing from the table makes the indexer in
        // add throw KeyNotFoundException.
        var types = repo.All<DependencyTypeEntity>().ToDictionary(t => t.Name, t => t.Id);
        Action<string, string, string> add = (dependent, referenced, type) => repo.Insert(new DependencyEntity
            { DependencyTypeId = types[type], DependentPartId = Part(repo, dependent), ReferencedPartId = Part(repo, referenced) });
        add("App.Derived", "Lib.Base", "Inheritance");
        add("App.Derived WsTestRun", "Lib.Base WsTestDo", "MethodCall");
        add("Plugin.MoreDerived", "App.Derived", "Inheritance");
        add("Plugin.User", "App.Derived", "Instantiation");
        add("Deep.Deepest", "Plugin.MoreDerived", "Inheritance");
        add("Deep.Deepest", "Plugin.User", "Instantiation");
        add("Ext.Last", "Deep.Deepest", "Inheritance");
        add("Deep.Deepest", "Ext.Last", "Inheritance");
        repo.Db.Execute("RebuildAssemblyRelevancyStatus", commandType: CommandType.StoredProcedure);
      }
    }

    /// <summary>
    /// "X.Type" or "X.Type Method" in assembly WsTest.X, added with its rows on first use.
    /// </summary>
    private long Part (EditEntityRepository repo, string name)
    {
      if (_partIds.ContainsKey(name))
        return _partIds[name];
      // Worked example: "App.Derived WsTestRun" splits on '.' to "App", giving assembly
      // "WsTest.App". It splits on ' ' to type "WsTest.App.Derived" and method "WsTestRun".
      var assemblyName = "WsTest." + name.Split('.')[0];
      var typeAndMember = name.Split(' ');
      var xmlPart = new DependencyPart { assemblyName = assemblyName, fullyQualifiedTypeName = "WsTest." + typeAndMember[0], typeType = TypeTypeEnum.Class };
      if (typeAndMember.Length > 1)
        xmlPart.Item = new Method { name = typeAndMember[1], type = "System.Void" };

      // The first part of an assembly creates its project, named assembly name plus "Project",
      // with branch trunk and version 1.0.0.0. The tests match projects to assemblies by that
      // name.
      if (!_assemblyIds.ContainsKey(assemblyName))
      {
        var project = new ProjectEntity { Name = assemblyName + "Project" };
        repo.Insert<ProjectEntity, int>(project);
        var branch = new ProjectBranchEntity { Name = "trunk", Project = project };
        repo.Insert<ProjectBranchEntity, int>(branch);
        var version = new ProjectVersionEntity { Version = VersionSerializer.ToBinary("1.0.0.0"), RetentionTimeInDays = 30, ProjectBranch = branch };
        repo.Insert<ProjectVersionEntity, int>(version);
        var assembly = new AssemblyEntity { Name = assemblyName, Version = "1.0.0.0", Culture = "neutral", PublicKeyToken = "" };
        _assemblyIds[assemblyName] = repo.Insert<AssemblyEntity, long>(assembly);
        repo.Insert(new ProjectVersionAssemblyEntity { ProjectVersion = version, Assembly = assembly });
      }
      if (!_types.ContainsKey(xmlPart.fullyQualifiedTypeName))
      {
        var type = new TypeEntity(xmlPart);
        repo.Insert<TypeEntity, int>(type);
        _types[xmlPart.fullyQualifiedTypeName] = type;
      }
      var part = new DependencyPartEntity(xmlPart) { AssemblyId = _assemblyIds[assemblyName], Type = _types[xmlPart.fullyQualifiedTypeName] };
      // Only names with a method part get a member row; type-only parts leave Member unset.
      if (xmlPart.Item != null)
      {
        var member = new MemberEntity(xmlPart);
        repo.Insert<MemberEntity, int>(member);
        part.Member = member;
      }
      // The new part id is cached under the given name and returned, so repeated edges reuse the
      // same part.
      return _partIds[name] = repo.Insert<DependencyPartEntity, long>(part);
    }

    private static void Delete ()
    {
      using (var repo = new EditEntityRepository())
      {
        // Project names are the assembly name plus "Project", so the "WsTest.%" pattern covers
        // projects, assemblies and types alike. Member signatures carry WsTest inside, such as
        // "System.Void WsTestDo()", hence the pattern with leading and trailing wildcards.
        repo.Db.Execute(@"DELETE FROM Project WHERE Name LIKE @Like; DELETE FROM Assembly WHERE Name LIKE @Like;
          DELETE FROM Type WHERE FullyQualifiedTypeName LIKE @Like; DELETE FROM Member WHERE MemberSignature LIKE @Member",
            new { Like = "WsTest.%", Member = "%WsTest%" });
      }
    }

    public void Dispose ()
    {
      Delete();
    }
  }
}
