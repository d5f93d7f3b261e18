using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;
using log4net;
using System.Runtime.Serialization;

namespace DependDB.Xml.Detail
{
    /// <remarks/>
    [GeneratedCodeAttribute("XiSD", "1.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://priletor.eu/1.1/DepXML")]
    [XmlRoot(Namespace = "http://priletor.eu/1.1/DepXML", IsNullable=true)]
    [DataContractAttribute(Namespace = "http://priletor.eu/1.1/DepXML")]
    public class DependencyDetail {
    
        private DependencyPart rootPartField;
        
        private DetailProject[] projectsField;

        private AssemblyWithProjectRefs[] assembliesWithProjectRefsField;

        private Dependency[] dependenciesField;
        
        private ReverseDependency[] reverseDependenciesField;

        private static readonly ILog s_log = LogManager.GetLogger(typeof(DependencyDetail));

        /// <remarks/>
        [XmlElementAttribute(Order = 0)]
        [DataMemberAttribute(Order = 0)]
        public DependencyPart RootPart {
            get {
                return this.rootPartField;
            }
            set {
                this.rootPartField = value;
            }
        }
        
        /// <remarks/>
        [DataMemberAttribute(Order = 1)]
        [XmlArrayAttribute(Order = 1)]
        [XmlArrayItemAttribute("Project", IsNullable=false)]
        public DetailProject[] Projects {
            get {
                return this.projectsField;
            }
            set {
                this.projectsField = value;
            }
        }
        
        [DataMemberAttribute(Order = 2)]
        [XmlArrayAttribute(Order = 2)]
        [XmlArrayItemAttribute(IsNullable = false)]
        public AssemblyWithProjectRefs[] AssembliesWithProjectRefs {
            get {
                return this.assembliesWithProjectRefsField;
            }
            set {
                this.assembliesWithProjectRefsField = value;
            }
        }

        /// <remarks/>
        [DataMemberAttribute(Order = 3)]
        [XmlArrayAttribute(Order = 3)]
        [XmlArrayItemAttribute(IsNullable=false)]
        public Dependency[] Dependencies {
            get {
                return this.dependenciesField;
            }
            set {
                this.dependenciesField = value;
            }
        }

        /// <remarks/>
        [DataMemberAttribute(Order = 4)]
        [XmlArrayAttribute(Order = 4)]
        [XmlArrayItemAttribute(IsNullable=false)]
        public ReverseDependency[] ReverseDependencies {
            get {
                return this.reverseDependenciesField;
            }
            set {
                this.reverseDependenciesField = value;
            }
        }

        public DependencyDetail GroupDependenciesBySinglePart()
        {
            var directComparer = new DependencyPartComparer(true);
            var recursiveComparer = new DependencyPartComparer(false);
            // A detail read from XML with no entries has null arrays; they group as empty ones.
            Dependencies = Dependencies ?? new Dependency[0];
            ReverseDependencies = ReverseDependencies ?? new ReverseDependency[0];

            s_log.DebugFormat("Group {0} dependencies by single dependency part...", Dependencies.Count());

            var sw = new Stopwatch();
            sw.Start();

            var directDependencies = Dependencies.Where(d => directComparer.Equals(d.Referenced, RootPart)).ToArray();
            var recursiveDependencies = Dependencies.Except(directDependencies).ToArray();
            
            Dependencies = directDependencies
                                .GroupBy(d => d.Referenced, d => d.Dependents, directComparer)
                                .Select(
                                    g => new Dependency
                                    {
                                        Referenced = g.Key,
                                        Dependents = g.SelectMany(z => z).Distinct().ToArray()
                                    })
                                .Union(
                                    recursiveDependencies
                                        .GroupBy(d => d.Referenced, d => d.Dependents, recursiveComparer)
                                        .Select(
                                            g => new Dependency
                                            {
                                                Referenced = g.Key,
                                                Dependents = g.SelectMany(z => z).Distinct().ToArray()
                                            }))
                                .ToArray();

            var directReverseDependencies = ReverseDependencies.Where(d => directComparer.Equals(d.Dependent, RootPart)).ToArray();
            var recursiveReverseDependencies = ReverseDependencies.Except(directReverseDependencies).ToArray();
            
            ReverseDependencies = directReverseDependencies
                                    .GroupBy(d => d.Dependent, d => d.Referenceds, directComparer)
                                    .Select(
                                        g => new ReverseDependency
                                        {
                                            Dependent = g.Key,
                                            Referenceds = g.SelectMany(z => z).Distinct().ToArray()
                                        })
                                    .Union(
                                        recursiveReverseDependencies
                                            .GroupBy(d => d.Dependent, d => d.Referenceds, recursiveComparer)
                                            .Select(
                                                g => new ReverseDependency
                                                {
                                                    Dependent = g.Key,
                                                    Referenceds = g.SelectMany(z => z).Distinct().ToArray()
                                                }))
                                    .ToArray();

            sw.Stop();
            s_log.DebugFormat("Grouping finished. Took: {0}s", sw.Elapsed.TotalSeconds);
            return this;
        }

        /// <remarks/>
        [XmlIgnore]
        public bool HasDependencies
        {
            get { return (this.Dependencies != null && this.Dependencies.Any()) || (this.ReverseDependencies != null && this.ReverseDependencies.Any()); }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("XiSD", "1.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://priletor.eu/1.1/DepXML")]
    [DataContractAttribute(Namespace = "http://priletor.eu/1.1/DepXML")]
    public class AssemblyWithProjectRefs : Assembly {
        
        private int[] projectVersionRefsField;
        
        /// <remarks/>
        [DataMemberAttribute(Order = 0)]
        [XmlArrayAttribute(Order = 0)]
        [XmlArrayItemAttribute("ProjectVersionRef", IsNullable=false)]
        public int[] ProjectVersionRefs {
            get {
                return this.projectVersionRefsField;
            }
            set {
                this.projectVersionRefsField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("XiSD", "1.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://priletor.eu/1.1/DepXML")]
    [DataContractAttribute(Namespace = "http://priletor.eu/1.1/DepXML")]
    public class Projects {
        
        private DetailProject[] projectField;
        
        /// <remarks/>
        [DataMemberAttribute(Order = 0)]
        [XmlElementAttribute("Project", Order = 0)]
        public DetailProject[] Project {
            get {
                return this.projectField;
            }
            set {
                this.projectField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("XiSD", "1.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://priletor.eu/1.1/DepXML")]
    [DataContractAttribute(Namespace = "http://priletor.eu/1.1/DepXML")]
    public class AssembliesWithProjectRefs {
        
        private AssemblyWithProjectRefs[] assemblyWithProjectRefsField;
        
        /// <remarks/>
        [DataMemberAttribute(Order = 0)]
        [XmlElementAttribute("AssemblyWithProjectRefs", Order=0)]
        public AssemblyWithProjectRefs[] AssemblyWithProjectRefs {
            get {
                return this.assemblyWithProjectRefsField;
            }
            set {
                this.assemblyWithProjectRefsField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("XiSD", "1.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://priletor.eu/1.1/DepXML")]
    [DataContractAttribute(Namespace = "http://priletor.eu/1.1/DepXML")]
    public class ProjectVersionRefs {
        
        private int[] projectVersionRefField;
        
        /// <remarks/>
        [DataMemberAttribute(Order = 0)]
        [XmlElementAttribute("ProjectVersionRef", Order=0)]
        public int[] ProjectVersionRef {
            get {
                return this.projectVersionRefField;
            }
            set {
                this.projectVersionRefField = value;
            }
        }
    }
}
