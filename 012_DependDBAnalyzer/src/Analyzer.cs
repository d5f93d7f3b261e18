/*
 * Drives one dependency analysis run over a set of assemblies. The constructor composes the
 * dependency detectors through MEF and exports the given assembly name filter to them. Analyze
 * loads each project assembly through a CustomHost that can also resolve references from the given
 * directories, registers it with an AssemblyManager, and analyzes it with a fresh AssemblyAnalyzer
 * to which every detector subscribes. Detectors report back through their DependencyFound event
 * into one shared list. That list is reset at the start of each Analyze call and, with the
 * manager's assemblies, becomes the returned DependencyReport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Cci;
using log4net;
using DependDB.Analyzer.Base;
using DependDB.Util;
using DependDB.Xml.Report;
using Assembly = DependDB.Xml.Assembly;
using Dependency = DependDB.Xml.Dependency;
using TalkBack.Brokers;
using System.Diagnostics;
using DependDB.Analyzer.Helpers;
using System.IO;
using System.Xml.Serialization;
using System.ComponentModel.Composition;

namespace DependDB.Analyzer
{
	/// <summary>
	/// Process-wide holder for the project root of the current run; Analyze overwrites it on every
	/// call, so runs in one process share the last value set.
	/// </summary>
	public sealed class Arguments
	{
			private Arguments() {}
			public string ProjectRoot { get; set; }

			private static volatile Arguments s_instance;
			private static readonly object s_syncRoot = new Object();
			public static Arguments Instance
			{
					get
					{
							// Double-checked locking: the outer test skips the lock once the
							// instance exists, and the inner test stops two threads that both saw
							// null from creating two instances; the volatile field makes a reader
							// see the fully built object.
							if (s_instance == null)
							{
									lock (s_syncRoot)
									{
										if (s_instance == null)
												s_instance = new Arguments();
									}
							}

							return s_instance;
					}
			}
	}

    public class Analyzer
    {
				private static readonly ILog s_log = LogManager.GetLogger(typeof(Analyzer));

				[Export(typeof(IAssemblyNameFilter))]
				private IAssemblyNameFilter _assemblyNameFilter;

				/// <summary>
				/// Static and replaced by every construction, so all readers see the sender of the
				/// most recently built Analyzer.
				/// </summary>
				public static IMessageSender MessageSender { get; private set; }

				[ImportMany(typeof(IDependencyDetector))]
				private IEnumerable<IDependencyDetector> DependencyDetectors { get; set; }

				private List<Dependency> _foundDependencies = new List<Dependency>();

        public Analyzer(AssemblyNameFilter assemblyNameFilter, IMessageSender messageSender = null)
        {
						// Without a sender, messages go to this class's log4net logger.
						MessageSender = messageSender ?? new LogMessageSender(s_log);

            _assemblyNameFilter = assemblyNameFilter;

						var emptyComposer =
									Mef.NewComposition().WithAssemblies(System.Reflection.Assembly.GetExecutingAssembly());

						var composer = emptyComposer.WithDirectories(@"Detectors");

						// Detectors are gathered from this assembly and from the Detectors
						// directory; Compose fills DependencyDetectors and publishes
						// _assemblyNameFilter, which is assigned before composition so the export
						// carries the given filter.
						composer.Compose(this);

						// Reads the log4net settings from the application configuration.
						log4net.Config.XmlConfigurator.Configure();
				}

				public DependencyReport Analyze(IEnumerable<FileInfo> projectAssemblies, IEnumerable<DirectoryInfo> referencedAssemblyDirectories, string projectRoot)
        {
						Arguments.Instance.ProjectRoot = projectRoot;
						// A fresh list per call keeps the findings of an earlier run on this
						// instance out of this report.
						_foundDependencies = new List<Dependency>();

						var assemblyManager = new AssemblyManager();

            var host = new CustomHost();

						foreach (var directory in referencedAssemblyDirectories)
            {
                // These directories only become search paths for resolving references; the
                // assemblies in them are not analyzed themselves.
                host.AddLibPath(directory.FullName);
            }

            // The handler of an earlier Analyze on this instance is removed first, so each finding
            // is added once.
            foreach (var dependencyDetector in DependencyDetectors)
            {
                dependencyDetector.DependencyFound -= DependencyFound;
                dependencyDetector.DependencyFound += DependencyFound;
            }

            // A set of loaded assemblies, so an assembly object the host returns more than once is
            // analyzed only once.
            var preLoadedMergedAssemblies = new HashSet<IAssembly>();

            var sw = new Stopwatch();
            sw.Start();
            foreach (var assemblyFileInfo in projectAssemblies)
            {
                var assembly = AnalyzerHelpers.LoadAssembly(host, assemblyFileInfo.FullName);
                // Project assemblies are registered with origin OwnProject before any detector
                // runs, so they get the first ids; with two project files they get 1 and 2, and
                // the first referenced assembly a detector asks about gets 3.
                assemblyManager.AddProjectAssembly(assembly);
                if (!preLoadedMergedAssemblies.Contains(assembly))
                {
                    preLoadedMergedAssemblies.Add(assembly);
                }
            }

            sw.Stop();
            s_log.DebugFormat("Preloaded assemblies to analyze. Took: {0}s", sw.Elapsed.TotalSeconds);

            var analyzerExceptions = new List<Exception>();

            sw.Restart();
            foreach (var assembly in preLoadedMergedAssemblies)
            {
                var sswa = new Stopwatch();
                sswa.Start();
                AnalyzeAssembly(host, assembly, assemblyManager);
                sswa.Stop();
                s_log.DebugFormat("{0} analyzed. Took: {1}s", assembly.Name.Value, sswa.Elapsed.TotalSeconds);
            }
            sw.Stop();
            s_log.DebugFormat("Assembly analyzing finished. Took: {0}s", sw.Elapsed.TotalSeconds);

            if (analyzerExceptions.Any())
            {
                s_log.Fatal("Analyzing failed. There have been exceptions while analyzing:");
                foreach (var ex in analyzerExceptions)
                {
                    s_log.Fatal(ex.Message, ex);
                }
                throw analyzerExceptions.First();
            }

						var report = CreateReport(assemblyManager);
						s_log.DebugFormat("Analyzing finished successfully");
						return report;
				}

        /// <summary>
        /// Each assembly gets its own AssemblyAnalyzer, so detectors subscribe anew for every
        /// assembly, and these subscriptions must exist before Run raises the events the detectors
        /// listen to.
        /// </summary>
        private void AnalyzeAssembly(IMetadataHost host, IAssembly assembly, IAssemblyManager assemblyManager)
				{
						var analyzer = new AssemblyAnalyzer(host, assembly, assemblyManager);
            foreach (var detector in DependencyDetectors)
						{
								detector.Subscribe(analyzer);
						}

						analyzer.Run();
				}

				/// <summary>
				/// Handler attached to every detector's DependencyFound; the lock serializes
				/// additions in case detectors raise from more than one thread.
				/// </summary>
				private void DependencyFound(Dependency dependency)
				{
						lock (_foundDependencies)
						{
								_foundDependencies.Add(dependency);
						}
				}

				/// <summary>
				/// The assembly list holds the project assemblies plus every other assembly an id
				/// was requested for during the run.
				/// </summary>
				private DependencyReport CreateReport(IAssemblyManager assemblyManager)
				{
						return new DependencyReport()
						{
								Assemblies = assemblyManager.Assemblies.ToArray(),
								Dependencies = _foundDependencies.ToArray()
						};
				}
		}
}
