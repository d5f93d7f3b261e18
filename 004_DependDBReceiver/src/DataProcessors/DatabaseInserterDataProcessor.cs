using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Configuration;
using System.Linq;
using System.Transactions;
using DependDB.Database.Entities;
using DependDB.Receiver.DataProviders;
using DependDB.Receiver.Exceptions;
using DependDB.Util;
using DependDB.Util.Reporting;
using DependDB.Util.Throwing;
using DependDB.Xml;
using DependDB.Xml.Package;
using log4net;
using XmlAssembly = DependDB.Xml.Assembly;

namespace DependDB.Receiver.DataProcessors
{
	/// <summary>
	/// The export name is what the configuration's DataProcessor setting must match.
	/// </summary>
	[Export("DatabaseInserterDataProcessor", typeof(IDataProcessor))]
	public class DatabaseInserterDataProcessor : IDataProcessor
	{
		private readonly string _connectionString;
		private int _dependencyCounter;
		private IReceiverEntityRepository _repo;
		private IThrower _thrower;
		private TransactionScope _transaction;
		private IReporter _reporter;
		private IReporter _adminReporter;

		private static readonly ILog s_log = LogManager.GetLogger(typeof(DatabaseInserterDataProcessor));

		public DatabaseInserterDataProcessor(): this(ConfigurationManager.ConnectionStrings["DependDBDataContextConnectionString"].ConnectionString)
		{
		}

		public DatabaseInserterDataProcessor(string connectionString)
		{
			_connectionString = connectionString;
		}

		private IThrower GetThrower(IReporter reporter)
		{
			return new ReportingThrower(reporter);
		}

		/// <summary>
		/// Each call opens its own repository and snapshot transaction, so one instance must not
		/// process two packages at once.
		/// </summary>
		public void Process(DataPackage package, IReporter reporter, IReporter adminReporter)
		{
			_repo = new ReceiverEntityRepository(_connectionString);
			// The transaction is started before any lookup so that every find and insert below
			// sees one consistent snapshot. If it cannot start, the repository is disposed and the
			// error goes on to the caller.
			try
			{
				_transaction = _repo.StartTransaction(IsolationLevel.Snapshot);
			}
			catch
			{
				_repo.Dispose();
				throw;
			}
			_reporter = reporter;
			_thrower = GetThrower(reporter);
			_adminReporter = adminReporter;
			_dependencyCounter = 0;
			try
			{
				Process(package.Data);
				// Complete is reached only when nothing threw, so any error leaves the scope
				// uncompleted and Dispose rolls the whole package back.
				_transaction.Complete();
			}
			catch (ThrowerException)
			{
				// Silence this exception - it is only generated not to interrupt the flow and make it easier to stop processing the XML. We don't want the upper level to react to it.
			}
			catch (Exception ex)
			{
				s_log.Fatal(String.Format("The following error occurred while inserting data from '{0}' into database: ", package.UniqueId), ex);
				reporter.ReportError(ex);
			}
			finally
			{
				// The transaction is disposed before the repository, which ends or rolls back the
				// scope while the connection still exists.
				if (_transaction != null)
				{
					_transaction.Dispose();
				}
				_transaction = null;
				if (_repo != null)
				{
					_repo.Dispose();
				}
				_repo = null;
				// Errors and warnings are logged even when the thrower chose to stop, because the
				// reporter holds them whatever ended the run.
				if (reporter.HasErrors)
				{
					s_log.Fatal(String.Format("The following errors occurred while inserting data from '{0}' into database: ", package.UniqueId));
					foreach (Exception error in reporter.Errors)
					{
						s_log.Fatal("", error);
					}
				}
				if (reporter.HasWarnings)
				{
					s_log.WarnFormat("The following warnings occurred while inserting data from '{0}' into database: ", package.UniqueId);
					foreach (object warning in reporter.Warnings)
					{
						s_log.Warn(warning);
					}
				}
			}
		}

		/// <summary>
		/// The order matters: the project version must exist before assemblies can be linked to it,
		/// and assemblies must be registered before dependency parts look them up.
		/// </summary>
		private void Process(DependencyPackage xml)
		{
			ArgumentUtility.CheckNotNull("xml", xml);
			ArgumentUtility.CheckNotNull("xml.Element", xml.Project);
			ArgumentUtility.CheckNotNull("xml.Assemblies", xml.Assemblies);
			ArgumentUtility.CheckNotNull("xml.Dependencies", xml.Dependencies);

			ProjectVersionEntity projectVersion = null;
			IDictionary<int, AssemblyEntity> assemblies = null;

			Timer.TimeAndLog(() => { projectVersion = InsertProject(xml.Project); }, s_log, "Inserting projects");
			Timer.TimeAndLog(() => { assemblies = InsertAssemblies(projectVersion, xml.Assemblies); }, s_log, "Inserting assemblies");
			// Assemblies are registered with the repository before any dependency parts are built
			// for them.
			_repo.RegisterAssemblies(assemblies.Values);
			Timer.TimeAndLog(() => { InsertDependencies(assemblies, xml.Dependencies); }, s_log, "Inserting dependencies");

			Timer.TimeAndLog(() => _repo.SubmitChanges(), s_log, "Submitting changes");

			s_log.InfoFormat("{0} database (taking {1}s) and {2} local (taking {3}s) lookups where necessary!", _repo.DatabaseLookupCounter, _repo.DatabaseStopwatch.Elapsed.TotalSeconds, _repo.LocalLookupCounter, _repo.LocalStopwatch.Elapsed.TotalSeconds);
			s_log.InfoFormat("Should have inserted {0} dependencies", _dependencyCounter);
			foreach (KeyValuePair<Type, int> lookupCount in _repo.DatabaseLookupCounterTable)
			{
				s_log.InfoFormat("{0} database lookups for Type {1}", lookupCount.Value, lookupCount.Key);
			}

			// Helper tables are rebuilt last, inside the transaction, so they reflect the changes
			// just submitted.
			Timer.TimeAndLog(() => _repo.RebuildHelperTables(), s_log, "Rebuilding helper tables...");
		}

		/// <summary>
		/// Finds or inserts project, branch and version in that order, each bound to the one above
		/// it.
		/// </summary>
		private ProjectVersionEntity InsertProject(Project xmlProject)
		{
			var projectEntity = _repo.FindOrInsert(new ProjectEntity(xmlProject));
			var projectBranchEntity = new ProjectBranchEntity(xmlProject) {Project = projectEntity};
			var projectBranch = _repo.FindOrInsert(projectBranchEntity);
			var projectVersion = _repo.FindOrInsert(new ProjectVersionEntity(xmlProject) {ProjectBranch = projectBranch});

			// LastFindOrInsertResult refers to the version lookup only, since that was the last
			// FindOrInsert.
			if (_repo.LastFindOrInsertResult == FindOrInsertResult.Insert)
			{
				// check whether the last inserted version has the greatest version number in the branch. If there is a mistake in the version numbering, this could go wrong.
				if (!_repo.ProjectVersionIsLatestInBranch(projectVersion.Id))
				{
					_adminReporter.ReportWarning(String.Format("The project version '{0}' in '{1}/{2}' was not inserted as latest project version in its branch.", xmlProject.version, xmlProject.name, xmlProject.branch));
				}
			}

			// Re-importing an existing version starts from an empty set of assembly links, so
			// assemblies dropped from the package lose their link.
			if (_repo.LastFindOrInsertResult == FindOrInsertResult.Find)
			{
				// Remove all project version assembly associations to be safe if assemblies have been removed in the new version.
				_repo.DeleteProjectAssemblyAssociations(projectVersion.Id);
			}

			return projectVersion;
		}

		/// <summary>
		/// Returns the package's assembly ids mapped to database entities; dependency parts refer
		/// to assemblies by these ids.
		/// </summary>
		private IDictionary<int, AssemblyEntity> InsertAssemblies(ProjectVersionEntity projectVersion, IEnumerable<XmlAssembly> xmlAssemblies)
		{
			var assemblies = new Dictionary<int, AssemblyHolder>();
			foreach (XmlAssembly xmlAssembly in xmlAssemblies)
			{
				// Package ids must be unique; if the thrower does not stop here, the Add at the
				// end of the loop throws on the duplicate key.
				if (assemblies.ContainsKey(xmlAssembly.id))
				{
					_thrower.Throw(new AssemblyException(xmlAssembly, "Error in assembly: ", new DuplicateAssemblyKeyException
					                                                                          (assemblies[xmlAssembly.id].Xml, String.Format("The assembly key '{0}' of assembly '{1}' is already defined in assembly: ", xmlAssembly.id, xmlAssembly.name))));
				}

				var dbAssembly = new AssemblyEntity(xmlAssembly);

				switch (dbAssembly.Origin)
				{
					case Xml.Enums.AssemblyOrigin.OwnProject:
						{
							dbAssembly = _repo.FindOrInsert(dbAssembly);
							if (_repo.LastFindOrInsertResult == FindOrInsertResult.Find)
							{
								if (_repo.IsUnclaimedAssembly(projectVersion.ProjectBranch.Project, dbAssembly))
								{
									// if the newly claimed assembly was unclaimed before, delete its unclaimed dependencies (otherwise gap analysis would say that the assembly is still unused).
									// also, the new claiming project could make use of APIs that were not used in the "old" project version. Dependencies that are defined in claiming projects
									// are therefore not updated by gap analysis which means we need to delete them on import in these cases.
									_repo.DeleteProjectVersionAssemblyByAssemblyId(dbAssembly.Id);
								}
								else
								{
									// This will delete all dependencies of an assembly in the currently processed project version (by comparing with the project version of the dependent part).
									// When importing a new version of a project, this will delete all dependencies of each assembly and thus make sure that removed features (i.e. outdated dependencies) don't influence gap analysis.
									_repo.DeleteDependenciesByDependentAssembly(dbAssembly.Id);
								}
							}
							var projectVersionAssembly = new ProjectVersionAssemblyEntity
							{
								Assembly = dbAssembly,
								ProjectVersion = projectVersion
							};
							// There can be no duplicate inserts as assemblies are identified by "name", "version" and not "id" and ProjectVersionAssemblies are identified by their ProjectVersions and Assemblies
							// => If an assembly with the same identity occurs twice in the XML it is still only inserted once as the keys are based on the fields.
							// => If a ProjectVersionAssembly exists between an assembly and its ProjectVersion there can't be a duplicate, as the key is generated by the assemblyId and projectVersionId (both Fk to this ProjectAssembly's Entity).
							var assemblyProjectVersion = _repo.Find(projectVersionAssembly);
							// A link that already exists means the same assembly was claimed twice
							// in this version.
							if (assemblyProjectVersion != null)
							{
								_thrower.Throw(new AssemblyException(xmlAssembly, "Error in assembly: ", new ProjectVersionAssemblyAlreadyInDatabaseException(projectVersionAssembly)));
							}
							_repo.FindOrInsert(projectVersionAssembly);
						}
						break;
					case Xml.Enums.AssemblyOrigin.OtherProject:
						{
							dbAssembly = _repo.FindOrInsert(dbAssembly);

							// An unclaimed assembly already in the database is left as it is; only
							// a newly inserted one needs an owner.
							if (_repo.LastFindOrInsertResult == FindOrInsertResult.Insert)
							{
								var possibleOwners = _repo.GetPossibleOwnerProjectsForAssembly(dbAssembly);
								// With exactly one possible owner the import is stopped, because
								// the owner's data for this assembly is presumed missing.
								if (possibleOwners.Length == 1)
								{
									_reporter.ReportWarning(String.Format("The assembly '{0}' (version '{1}') was not already in the database but a owner project could be found. The referenced assembly seems to be missing from DependDB - import will stop now.", xmlAssembly.name, xmlAssembly.version, possibleOwners[0].Name));
									_thrower.Throw(new ReferencedAssemblyMissingException(xmlAssembly, possibleOwners[0]));
									// There is an owning project that had this assembly as claimed assembly, therefore we insert this dependency into the "unclaimed" version of the project (old import behavior).
									_repo.FindOrInsert(new ProjectVersionAssemblyEntity
									{
										Assembly = dbAssembly,
										ProjectVersion = _repo.GetVersionForUnclaimedAssemblies(possibleOwners[0], dbAssembly)
									});
								}
								else
								{
									// Several owners are ambiguous, so the assembly goes to the
									// generic unclaimed version, the same as when there is no
									// owner.
									if (possibleOwners.Length > 1)
									{
										_reporter.ReportWarning(String.Format("The assembly '{0}' (version '{1}') was not already in the database and multiple possible owner projects could be found. Therefore the assembly will be inserted as unclaimed assembly.", xmlAssembly.name, xmlAssembly.version));
									}
									else
									{
										_reporter.ReportWarning(String.Format("The assembly '{0}' (version '{1}') was not already in the database and no owner projects could be found. Therefore the assembly will be inserted as unclaimed assembly.", xmlAssembly.name, xmlAssembly.version));
									}
									// No owning projects were found or multiple were found that had this assembly as claimed assembly, therefore we insert this dependency into a generic "unclaimed" project version.
									_repo.FindOrInsert(new ProjectVersionAssemblyEntity
									{
										Assembly = dbAssembly,
										ProjectVersion = _repo.GetVersionForUnclaimedAssemblies()
									});
								}
							}
						}
						break;
					default:
						_thrower.Throw(new NotSupportedException(String.Format("The value '{0}' is not supported for the Origin property of an assembly", dbAssembly.Origin)));
						break;
				}
				// Assemblies of an unsupported origin are added here too if the thrower lets
				// processing continue.
				assemblies.Add(xmlAssembly.id, new AssemblyHolder(xmlAssembly, dbAssembly));
			}

			// The holder keeps the package element only for duplicate-id errors; callers need just
			// the entity.
			return assemblies.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.Db);
		}

		private class AssemblyHolder
		{
			public AssemblyHolder(XmlAssembly xml, AssemblyEntity db)
			{
				Xml = xml;
				Db = db;
			}

			public XmlAssembly Xml { get; private set; }
			public AssemblyEntity Db { get; private set; }
		}

		/// <summary>
		/// Every dependency is checked on its own; a stopped check skips only that dependency and
		/// the loop goes on to the next.
		/// </summary>
		private void InsertDependencies(IDictionary<int, AssemblyEntity> assemblies, IEnumerable<Xml.Dependency> xmlDependencies)
		{
			var existingReferencedParts = new Dictionary<Xml.DependencyPart, Xml.Dependency>();
			foreach (Xml.Dependency xmlDependency in xmlDependencies)
			{
				try
				{
					Xml.Dependency d = xmlDependency;
					if (!assemblies.ContainsKey(d.Referenced.assemblyRef))
					{
						_thrower.Throw(new DependencyException(d, "Error in dependency: ", new InvalidAssemblyReferenceException(d.Referenced, "Referenced", String.Format("The assembly reference '{0}' could not be resolved in referenced part: ", d.Referenced.assemblyRef))));
					}
					// A referenced part may appear in only one dependency of the package.
					if (existingReferencedParts.ContainsKey(d.Referenced))
					{
						_thrower.Throw(new DependencyException(d, "Error in dependency: ", new DuplicateReferencedException(existingReferencedParts[d.Referenced], "The referenced part also occurs in: ")));
					}
					existingReferencedParts.Add(d.Referenced, d);
					var dbReferencedPart = FindOrInsertDependencyPart(d.Referenced, assemblies[d.Referenced.assemblyRef]);
					var existingDependents = new HashSet<Xml.TypedDependencyPart>();
					foreach (Xml.TypedDependencyPart dependent in d.Dependents)
					{
						Xml.TypedDependencyPart xmlDependentPart = dependent;
						// The counter counts every dependent attempted, including ones skipped
						// later, so it is an upper bound for the log.
						_dependencyCounter++;
						if (!assemblies.ContainsKey(xmlDependentPart.assemblyRef))
						{
							_thrower.Throw(new DependencyException(d, "Error in dependency: ", new InvalidAssemblyReferenceException(xmlDependentPart, "Dependent", string.Format("The assembly reference '{0}' could not be resolved in dependent part: ", xmlDependentPart.assemblyRef))));
						}
						if (existingDependents.Contains(xmlDependentPart))
						{
							_thrower.Throw(new DependencyException(d, "Error in dependency: ", new DuplicateDependentException(xmlDependentPart, "The following dependent part occurred twice in the same dependency: ")));
						}
						existingDependents.Add(xmlDependentPart);
						var dbDependentPart = FindOrInsertDependencyPart(xmlDependentPart, assemblies[xmlDependentPart.assemblyRef]);
						var dependencyType = _repo.Find(new DependencyTypeEntity {Name = xmlDependentPart.dependencyType});
						if (dependencyType == null)
						{
							_thrower.Throw(new DependencyException(d, "Error in dependency: ", new InvalidDependencyTypeException(xmlDependentPart, "Dependent", String.Format("The Dependency type '{0}' of the following dependent could not be found: ", xmlDependentPart.dependencyType))));
						}
						// A part may not depend on itself, compared by its unique values rather
						// than by reference.
						if (dbReferencedPart.EqualsByUniqueValues(dbDependentPart))
						{
							_thrower.Throw(new DependencyBetweenSameCodeElementException(d));
						}
						_repo.FindOrInsert(new DependencyEntity()
						{
							ReferencedPart = dbReferencedPart,
							DependentPart = dbDependentPart,
							DependencyType = dependencyType
						});
					}
				}
				catch (ThrowerException)
				{
					// Silence - thrower was told to ignore this strategy, therefore the dependency should be skipped
				}
			}
		}

		/// <summary>
		/// Type and member rows are found or inserted before the part, so the part's key can
		/// include them.
		/// </summary>
		private DependencyPartEntity FindOrInsertDependencyPart(Xml.DependencyPart dependencyPart, AssemblyEntity assembly)
		{
			var dbDependencyPart = new DependencyPartEntity(dependencyPart) {Assembly = assembly};

			if (dependencyPart.typeType != Xml.Enums.TypeTypeEnum.Unknown) // type == null only allowed for unkown types.
			{
				dbDependencyPart.Type = _repo.FindOrInsert(new TypeEntity(dependencyPart));
			}
			if (dependencyPart.MemberType != MemberTypeEnum.None)// member == null only possible for unknown types or if strings are empty in old format.
			{
				dbDependencyPart.Member = _repo.FindOrInsert(new MemberEntity(dependencyPart));
			}
			return _repo.FindOrInsert(dbDependencyPart);
		}
	}
}
