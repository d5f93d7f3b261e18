/*
 * Accumulates the pieces of a DependencyDetail: a root part plus sets of forward dependencies,
 * reverse dependencies, assemblies and projects. The Add methods chain and may be called in any
 * order. Each set drops an item that equals one it already holds, under that type's Equals and
 * GetHashCode. ToXml copies the sets into arrays, hands the new DependencyDetail to
 * GroupDependenciesBySinglePart and returns what that gives back.
 */
using System.Collections.Generic;
using System.Linq;
using DependDB.Xml.Detail;
using DependDB.Xml.Util;

namespace DependDB.Xml.Builders
{
    public class DependencyDetailBuilder : IXmlBuilder<DependencyDetail>
    {
        public DependencyPart RootPart { get; private set; }
        public IEnumerable<Dependency> ForwardDependencies { get { return _forwardDependencies; } }
        public IEnumerable<ReverseDependency> BackwardDependencies { get { return _backwardDependencies; } }
        private IEnumerable<AssemblyWithProjectRefs> Assemblies { get { return _assemblies; } }
        private IEnumerable<DetailProject> Projects { get { return _projects; } }

        /// <summary>
        /// Two Dependency objects are equal only with the same Referenced and the same Dependents
        /// in the same order. Its hash XORs the dependents, so [a, b] and [b, a] share a hash yet
        /// stay two entries. Changing a Dependency after adding it changes its hash, and the set
        /// may then fail to find it.
        /// </summary>
        private readonly HashSet<Dependency> _forwardDependencies = new HashSet<Dependency>();
        private readonly HashSet<ReverseDependency> _backwardDependencies = new HashSet<ReverseDependency>();
        private readonly HashSet<AssemblyWithProjectRefs> _assemblies = new HashSet<AssemblyWithProjectRefs>(); 
        private readonly HashSet<DetailProject> _projects = new HashSet<DetailProject>();

        public DependencyDetailBuilder SetRootPart(DependencyPart rootPart)
        {
            // Replaces any earlier root. If this is never called, RootPart is null in the output.
            RootPart = rootPart;
            return this;
        }

        public DependencyDetailBuilder AddForwardDependency(Dependency forwardDependency)
        {
            _forwardDependencies.Add(forwardDependency);
            return this;
        }

        /// <summary>
        /// Each plural Add loops over the singular one, so the same duplicate rule applies. A null
        /// sequence throws.
        /// </summary>
        public DependencyDetailBuilder AddForwardDependencies(IEnumerable<Dependency> forwardDependencies)
        {
            foreach (var forwardDependency in forwardDependencies)
            {
                AddForwardDependency(forwardDependency);
            }
            return this;
        }

        public DependencyDetailBuilder AddBackwardDependency(ReverseDependency backwardDependency)
        {
            _backwardDependencies.Add(backwardDependency);
            return this;
        }

        public DependencyDetailBuilder AddBackwardDependencies(IEnumerable<ReverseDependency> backwardDependencies)
        {
            foreach (var backwardDependency in backwardDependencies)
            {
                AddBackwardDependency(backwardDependency);
            }
            return this;
        }

        public DependencyDetailBuilder AddAssembly(AssemblyWithProjectRefs assembly)
        {
            _assemblies.Add(assembly);
            return this;
        }

        public DependencyDetailBuilder AddAssemblies(IEnumerable<AssemblyWithProjectRefs> assemblies)
        {
            foreach (var assembly in assemblies)
            {
                AddAssembly(assembly);
            }
            return this;
        }

        public DependencyDetailBuilder AddProject(DetailProject project)
        {
            _projects.Add(project);
            return this;
        }

        public DependencyDetailBuilder AddProjects(IEnumerable<DetailProject> projects)
        {
            foreach (var project in projects)
            {
                AddProject(project);
            }
            return this;
        }

        public DependencyDetail ToXml()
        {
            // Array order follows each hash set's enumeration, not the order in which items were
            // added.
            return new DependencyDetail
            {
                RootPart = RootPart,
                Dependencies = ForwardDependencies.ToArray(),
                ReverseDependencies = BackwardDependencies.ToArray(),
                AssembliesWithProjectRefs = Assemblies.ToArray(),
                Projects = Projects.ToArray()
            }.GroupDependenciesBySinglePart();
        }
    }
}
