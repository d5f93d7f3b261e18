using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace DependDB.Xml.Summary {
    /// <remarks/>
    [GeneratedCodeAttribute("XiSD", "1.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://priletor.eu/1.1/DepXML")]
    [DataContractAttribute(Namespace = "http://priletor.eu/1.1/DepXML")]
    public class DependenciesForElement {

        private Element elementField;

        private DependentProject[] dependentProjectsField;

        /// <remarks/>
        [DataMemberAttribute(Order = 0)]
        [XmlElementAttribute(Order = 0)]
        public Element Element
        {
            get
            {
                return this.elementField;
            }
            set
            {
                this.elementField = value;
            }
        }

        /// <remarks/>
        [DataMemberAttribute(Order = 1)]
        [XmlArrayAttribute(Order = 1)]
        [XmlArrayItemAttribute(IsNullable = false)]
        public DependentProject[] DependentProjects
        {
            get
            {
                return this.dependentProjectsField;
            }
            set
            {
                this.dependentProjectsField = value;
            }
        }

        [XmlIgnore]
        public bool HasDependencies
        {
            get
            {
                return this.DependentProjects != null && this.DependentProjects.Any();
            }
        }

        [XmlIgnore]
        public int DependentProjectCount
        {
            get
            {
                return HasDependencies ? this.DependentProjects.Count() : 0;
            }
        }

        [XmlIgnore]
        public int DependenciesCount
        {
            get
            {
                return HasDependencies ? this.DependentProjects.Sum(dp => dp.CategoryCounts.Sum(c => Math.Max(c.direct, 0) + Math.Max(c.indirect, 0))) : 0;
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
    public class DependentProject : IEquatable<DependentProject> {

        private CategoryCount[] categoryCountsField;

        private string projectNameField;

        private string branchesField;

        private bool isUnclaimedField;

        /// <remarks/>
        [DataMemberAttribute(Order = 0)]
        [XmlArrayAttribute(Order = 0)]
        [XmlArrayItemAttribute(IsNullable = false)]
        public CategoryCount[] CategoryCounts
        {
            get
            {
                return this.categoryCountsField;
            }
            set
            {
                this.categoryCountsField = value;
            }
        }

        /// <remarks/>
        [DataMemberAttribute]
        [XmlAttributeAttribute()]
        public string projectName
        {
            get
            {
                return this.projectNameField;
            }
            set
            {
                this.projectNameField = value;
            }
        }

        /// <remarks/>
        [DataMemberAttribute]
        [XmlAttributeAttribute()]
        public string branches
        {
            get
            {
                return this.branchesField;
            }
            set
            {
                this.branchesField = value;
            }
        }

        /// <remarks/>
        [DataMemberAttribute]
        [XmlAttributeAttribute()]
        public bool isUnclaimed
        {
            get
            {
                return this.isUnclaimedField;
            }
            set
            {
                this.isUnclaimedField = value;
            }
        }

        public bool Equals(DependentProject other)
        {
            return projectName == other.projectName;
        }

        public override bool Equals(object obj)
        {
            return obj is DependentProject && Equals((DependentProject) obj);
        }

        public override int GetHashCode()
        {
            return projectName.GetHashCode();
        }
    }
}
