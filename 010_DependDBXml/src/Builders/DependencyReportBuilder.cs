/*
 * Merges the assemblies and dependencies of several reports and renumbers assembly ids into one
 * sequence starting at 1. Each AddDependencyInfo call maps its input ids to builder ids and
 * rewrites every assemblyRef of the given dependencies in place. It then renumbers the new
 * assemblies and keeps them. The builder's state persists across calls, and ToXml takes a snapshot
 * of it.
 */
using System.Collections.Generic;
using System.Linq;
using DependDB.Xml.Enums;
using DependDB.Xml.Report;

namespace DependDB.Xml.Builders
{
    public class DependencyReportBuilder : IXmlBuilder<DependencyReport>
    {
        /// <summary>
        /// Ids are handed out once and never reused, even for an assembly that is later dropped, so
        /// the result can have gaps.
        /// </summary>
        private int _nextAssemblyId = 1;
        /// <summary>
        /// Keyed by the assembly itself, so an equal assembly in a later report reuses the stored
        /// one's id.
        /// </summary>
        private readonly IDictionary<Assembly, Assembly> _assemblies = new Dictionary<Assembly, Assembly>();
        private readonly HashSet<Dependency> _dependencies = new HashSet<Dependency>(); 

        public IEnumerable<Assembly> Assemblies { get { return _assemblies.Values; } }
        public IEnumerable<Dependency> Dependencies {
            get { return _dependencies; }
        }

    	public DependencyReportBuilder AddReports(IEnumerable<DependencyReport> reports)
        {
            foreach (DependencyReport dependencyReport in reports)
            {
                AddReport(dependencyReport);
            }

            return this;
        }

        public DependencyReportBuilder AddReport(DependencyReport report)
        {
            return AddDependencyInfo(report.Assemblies, report.Dependencies);
        }        
        
        public DependencyReportBuilder AddDependencyInfo(IEnumerable<Assembly> assemblies,
                                                  IEnumerable<Dependency> dependencies)
        {
            // Example: A is stored as id 1 and the counter is at 3; input listing A as 7 and a new
            // B as 8 maps 7 to 1 and 8 to 3, and the counter becomes 4.
            IDictionary<int, int> idMapping = new Dictionary<int, int>();
            // Known assemblies are entered here with 0 as well, only so that the increments below
            // find a key.
            IDictionary<int, int> assemblyDepCount = new Dictionary<int, int>();
            IDictionary<Assembly, Assembly> additionalAssemblies = new Dictionary<Assembly, Assembly>();

            foreach (Assembly assembly in assemblies)
            {
                int id;
                // An already known assembly keeps its earlier id, and an assembly listed twice gets
                // one id; a repeated assembly id within one call throws.
                if (_assemblies.ContainsKey(assembly))
                {
                    id = _assemblies[assembly].id;
                    assemblyDepCount[id] = 0;
                }
                else if (additionalAssemblies.ContainsKey(assembly))
                {
                    // The first copy still holds its old id here, so its new id is looked up.
                    id = idMapping[additionalAssemblies[assembly].id];
                }
                else
                {
                    id = _nextAssemblyId++;
                    additionalAssemblies.Add(assembly, assembly);
                    assemblyDepCount.Add(id, 0);
                }

                idMapping.Add(assembly.id, id);
            }

            foreach (Dependency dependency in dependencies)
            {                
                foreach (TypedDependencyPart dependent in dependency.Dependents)
                {
                    // A ref to an id not listed among the assemblies throws KeyNotFoundException.
                    dependent.assemblyRef = idMapping[dependent.assemblyRef];
                    ++assemblyDepCount[dependent.assemblyRef];
                }

                dependency.Referenced.assemblyRef = idMapping[dependency.Referenced.assemblyRef];
                ++assemblyDepCount[dependency.Referenced.assemblyRef];

                _dependencies.Add(dependency);
            }

            foreach (Assembly additionalAssembly in additionalAssemblies.Values)
            {
                // Renumbered only now, because the dependency loop above looked refs up by the
                // incoming ids.
                additionalAssembly.id = idMapping[additionalAssembly.id];

                // A new assembly is kept only if it is from the own project or is referenced at
                // least once. A dropped one never reaches _assemblies, so a later report gives it
                // a fresh id.
                if (additionalAssembly.origin == AssemblyOrigin.OwnProject || assemblyDepCount[additionalAssembly.id] > 0)
                {
                    _assemblies.Add(additionalAssembly, additionalAssembly);
                }
            }

            return this;
        }

        public DependencyReport ToXml()
        {
            DependencyReport report = new DependencyReport
                    {
                        Assemblies = Assemblies.ToArray(),
                        Dependencies = Dependencies.ToArray()
                    };
            return report;            
        }
    }
}
