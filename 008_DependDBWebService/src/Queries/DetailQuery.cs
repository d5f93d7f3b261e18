/*
 * Gathers the direct and indirect dependencies found in both directions for a type, leaving
 * members out of the search, and turns them into a DependencyDetail document. The two process
 * hooks only collect dependency entities into four lists. Finish then gathers the assemblies these
 * touch and numbers the assemblies and their project versions with small ids starting at 1. It
 * loads the projects for each assembly from the repository and feeds projects, assemblies, the
 * root part and both dependency lists to the builder. Converted parts and assemblies refer to each
 * other through these ids, so the numbering must be complete before any conversion runs.
 */
namespace DependDB.WebService.Queries {
    using System.Collections.Generic;
    using System.Linq;
    using DependDB.Database.Entities;
    using DependDB.WebService.Interfaces;
    using DependDB.Xml;
    using DependDB.Xml.Builders;
    using DependDB.Xml.Detail;

    public class DetailQuery : QueryBase<DependencyDetail, DependencyDetailBuilder> {
        /// <summary>
        /// Maps a database assembly id to the id used in the XML; filled in Finish in the order the
        /// assemblies first appear.
        /// </summary>
        private Dictionary<long, int> _databaseToXmlAssemblyId;
        private int _nextAssemblyId;
        private int _nextProjectVersionId;

        private readonly List<DependencyEntity> _directForwardDependencies = new List<DependencyEntity>();
        private readonly List<DependencyEntity> _directBackwardDependencies = new List<DependencyEntity>();
        private readonly List<DependencyEntity> _indirectForwardDependencies = new List<DependencyEntity>();
        private readonly List<DependencyEntity> _indirectBackwardDependencies = new List<DependencyEntity>();
        /// <summary>
        /// Same numbering for project versions, keyed by the entity itself.
        /// </summary>
        private Dictionary<ProjectInfoEntity, int> _indexedProjectVersions;

        /// <summary>
        /// Project versions for each database assembly id, as loaded in Finish. ConvertAssembly
        /// reads it with the indexer, so an assembly id missing from it raises
        /// KeyNotFoundException.
        /// </summary>
        private IDictionary<long, IEnumerable<ProjectInfoEntity>> _projectByAssemblyDict;

        public DetailQuery(IWebserviceEntityRepository repo) : base(repo) { }

        /// <summary>
        /// Resets both id counters and both maps to a fresh state. The four dependency lists are
        /// created with the object and are not cleared here.
        /// </summary>
        protected override DependencyDetailBuilder Initialize() {
            _nextAssemblyId = 1
            ;
            _databaseToXmlAssemblyId = new Dictionary<long, int>(
                );
            _nextProjectVersionId = 1
            ;
            _indexedProjectVersions = new Dictionary<ProjectInfoEntity, int>(
                );
            return base.Initialize();
        }

        protected override bool SearchRecursively {
            get { return true; }
        }

        protected override bool SearchInBothDirections {
            get { return true; }
        }

        protected override bool IncludeMembersInSearch {
            get { return false; }
        }

        /// <summary>
        /// Only collects; the builder passes through unchanged and all output is produced in
        /// Finish.
        /// </summary>
        protected override DependencyDetailBuilder ProcessDirect(DirectDependencyQueryState state) {
            _directForwardDependencies.AddRange(state.ForwardDependencies);
            _directBackwardDependencies.AddRange(state.BackwardDependencies);
            return state.Data;
        }

        protected override DependencyDetailBuilder ProcessIndirect(IndirectDependencyQueryState state) {
            _indirectForwardDependencies.AddRange(state.ForwardDependencies);
            _indirectBackwardDependencies.AddRange(state.BackwardDependencies);
            return state.Data;
        }

        protected override DependencyDetail Finish(DependencyDetailBuilder builder) {
            // Direct entries come first, so the root part picked below is taken from a direct
            // dependency whenever one exists.
            var forwardDependencies = _directForwardDependencies.Concat(_indirectForwardDependencies).ToArray();
            var backwardDependencies = _directBackwardDependencies.Concat(_indirectBackwardDependencies).ToArray();
            // Takes the referenced side of direct forward dependencies and the dependent side of
            // direct backward ones, the same sides the root part is taken from. Every other side
            // of every collected dependency goes into indirectAssemblies.
            var directAssemblies = _directForwardDependencies.Select(d => d.ReferencedPart.Assembly).Union(_directBackwardDependencies.Select(d => d.DependentPart.Assembly)).Distinct().ToArray();
            var indirectAssemblies = _directForwardDependencies.Select(d => d.DependentPart.Assembly)
                .Union(_directBackwardDependencies.Select(d => d.ReferencedPart.Assembly))
                .Union(_indirectForwardDependencies.Select(d => d.DependentPart.Assembly)).Union(_indirectForwardDependencies.Select(d => d.ReferencedPart.Assembly))
                .Union(_indirectBackwardDependencies.Select(d => d.DependentPart.Assembly)).Union(_indirectBackwardDependencies.Select(d => d.ReferencedPart.Assembly))
                .Distinct().ToArray();

            // An assembly can be in both lists, and the union keeps one entry. Numbering follows
            // this order: assemblies with database ids 42 and 7 become XML ids 1 and 2.
            var assemblies = directAssemblies.Union(indirectAssemblies).Distinct().ToArray();
            foreach (var assembly in assemblies) {
                if (!_databaseToXmlAssemblyId.ContainsKey(assembly.Id)) {
                    _databaseToXmlAssemblyId.Add(assembly.Id, _nextAssemblyId++);
                }
            }
            _projectByAssemblyDict = Repository.GetProjectInfosForAssemblies(directAssemblies.Select(a => a.Id).Distinct(), indirectAssemblies.Select(a => a.Id).Distinct()
                );

            // A project version tied to several assemblies is numbered only once.
            var projectVersions = _projectByAssemblyDict.SelectMany(kvp => kvp.Value).Distinct().ToArray();
            foreach (var projectVersion in projectVersions) {
                if (!_indexedProjectVersions.ContainsKey(projectVersion)) {
                    _indexedProjectVersions.Add(projectVersion, _nextProjectVersionId++);
                }
            }

            var indexedProjectVersions = projectVersions.Select(ConvertProject);
            builder.AddProjects(indexedProjectVersions);

            // The root is the referenced part of the first forward dependency, else the dependent
            // part of the first backward one. With no dependencies it stays null, and the root
            // part is then set to null.
            var assemblyEntity = forwardDependencies.Any() ? forwardDependencies.First().ReferencedPart : backwardDependencies.Any() ? backwardDependencies.First().DependentPart : null;
            return builder.AddAssemblies(assemblies.Select(ConvertAssembly)).SetRootPart(ConvertDependencyPart(assemblyEntity)).AddForwardDependencies(forwardDependencies.Select(ConvertDependency)).AddBackwardDependencies(
                backwardDependencies.Select(ConvertReverseDependency)).ToXml();
        }

        private AssemblyWithProjectRefs ConvertAssembly(AssemblyEntity entity) {
            var projectVersionRefs = _projectByAssemblyDict[entity.Id].Select(p => _indexedProjectVersions[p]).ToArray();
            var xmlEntity = new AssemblyWithProjectRefs {
                id = _databaseToXmlAssemblyId[entity.Id],
                name = entity.Name,
                version = entity.Version,
                culture = entity.Culture,
                publicKeyToken = entity.PublicKeyToken,
                ProjectVersionRefs = projectVersionRefs,
            };
            return xmlEntity;
        }

        /// <summary>
        /// The dependent part carries the dependency type with its forward description, wrapped as
        /// a one-element Dependents array.
        /// </summary>
        private Dependency ConvertDependency(DependencyEntity entity) {
            return new Dependency {
                Dependents = new[] {ConvertTypedDependencyPart(entity.DependentPart, entity.DependencyType, true)},
                Referenced = ConvertDependencyPart(entity.ReferencedPart),
            };
        }

        /// <summary>
        /// Mirrors ConvertDependency: here the referenced part carries the type with its backward
        /// description.
        /// </summary>
        private ReverseDependency ConvertReverseDependency(DependencyEntity entity) {
            return new ReverseDependency {
                Dependent = ConvertDependencyPart(entity.DependentPart),
                Referenceds = new[] {ConvertTypedDependencyPart(entity.ReferencedPart, entity.DependencyType, false)}
            };
        }

        private TypedDependencyPart ConvertTypedDependencyPart(DependencyPartEntity part, DependencyTypeEntity type, bool forward) {
            var typedPart = ConvertDependencyPart<TypedDependencyPart>(part);
            typedPart.dependencyType = type.Name;
            typedPart.dependencyCategory = type.Category;
            typedPart.dependencyDescription = forward ? type.ForwardDescription : type.BackwardDescription;
            return typedPart;
        }

        private DependencyPart ConvertDependencyPart(DependencyPartEntity part) {
            return ConvertDependencyPart<DependencyPart>(part);
        }

        /// <summary>
        /// A fresh part of type T, filled from the cached element of the part and numbered with
        /// this query's assembly id. A null part (no dependencies) gives null.
        /// </summary>
        private T ConvertDependencyPart<T>(DependencyPartEntity part) where T : DependencyPart, new() {
            if (part == null)
                return null;

            // assemblyRef comes from this query's own numbering, so the part's assembly must
            // already have been numbered in Finish.
            var element = DatabaseToXmlHelper.CreateElement(part);
            // A null SourceLine becomes 0 with sourceLineSpecified set to false, which under
            // XmlSerializer's Specified convention leaves the attribute out.
            return new T {
                assemblyRef = _databaseToXmlAssemblyId[part.Assembly.Id],
                assemblyName = element.assemblyName,
                fullyQualifiedTypeName = element.fullyQualifiedTypeName,
                GenericTypeParameters = element.GenericTypeParameters,
                typeType = element.typeType,
                memberSignature = element.memberSignature,
                Item = element.Item,
                sourceFile = part.SourceFile,
                sourceLine = part.SourceLine ?? 0,
                sourceLineSpecified = part.SourceLine.HasValue,
            };
        }

        /// <summary>
        /// The project id comes from _indexedProjectVersions, so the project must be numbered
        /// before conversion; the version is written through VersionSerializer.
        /// </summary>
        private DetailProject ConvertProject(ProjectInfoEntity entity) {
            var xmlEntity = new DetailProject {
                id = _indexedProjectVersions[entity],
                branch = entity.Branch,
                name = entity.Project,
                version = DependDB.Util.VersionSerializer.ToString(entity.Version),
                sourceControlUrl = entity.SourceControlUrl,
                relevancyStatus = (sbyte) entity.RelevancyStatus,
                relevancyStatusSource = entity.RelevancyStatusSource,
            };

            return xmlEntity;
        }
    }
}
