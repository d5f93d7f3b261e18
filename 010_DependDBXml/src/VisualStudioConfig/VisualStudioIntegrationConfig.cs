namespace DependDB.Xml.VisualStudioConfig
{
    using System;
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XiSD", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://depxml.example/DepXML_VisualStudioIntegration")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://depxml.example/DepXML_VisualStudioIntegration", IsNullable=true)]
    [System.Runtime.Serialization.DataContractAttribute]
    public partial class VisualStudioIntegrationConfig {
        
        private string serverUrlField;
        
        private int level2ProjectThresholdField;
        
        private int level3ProjectThresholdField;
        
        private int level2DependencyThresholdField;
        
        private int level3DependencyThresholdField;
        
        private int maxProjectsInSummaryField;
        
        private int maxBranchesPerProjectInSummaryField;

        private string importantBranchesInSummaryField;

        private bool isActiveField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public string ServerUrl {
            get {
                return this.serverUrlField;
            }
            set {
                this.serverUrlField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public int Level2ProjectThreshold {
            get {
                return this.level2ProjectThresholdField;
            }
            set {
                this.level2ProjectThresholdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int Level3ProjectThreshold {
            get {
                return this.level3ProjectThresholdField;
            }
            set {
                this.level3ProjectThresholdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        [System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public int Level2DependencyThreshold {
            get {
                return this.level2DependencyThresholdField;
            }
            set {
                this.level2DependencyThresholdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        [System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public int Level3DependencyThreshold {
            get {
                return this.level3DependencyThresholdField;
            }
            set {
                this.level3DependencyThresholdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        [System.Runtime.Serialization.DataMemberAttribute(Order=5)]
        public int MaxProjectsInSummary {
            get {
                return this.maxProjectsInSummaryField;
            }
            set {
                this.maxProjectsInSummaryField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        [System.Runtime.Serialization.DataMemberAttribute(Order=6)]
        public int MaxBranchesPerProjectInSummary {
            get {
                return this.maxBranchesPerProjectInSummaryField;
            }
            set {
                this.maxBranchesPerProjectInSummaryField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        [System.Runtime.Serialization.DataMemberAttribute(Order=7)]
        public string ImportantBranchesInSummary
        {
            get
            {
                return this.importantBranchesInSummaryField;
            }
            set
            {
                this.importantBranchesInSummaryField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute]
        public bool IsActive {
            get {
                return this.isActiveField;
            }
            set {
                this.isActiveField = value;
            }
        }

        public VisualStudioIntegrationConfig Clone()
        {
            return new VisualStudioIntegrationConfig
                {
                    IsActive = IsActive,
                    Level2ProjectThreshold = Level2ProjectThreshold,
                    Level2DependencyThreshold = Level2DependencyThreshold,
                    Level3ProjectThreshold = Level3ProjectThreshold,
                    Level3DependencyThreshold = Level3DependencyThreshold,
                    ServerUrl = ServerUrl,
                    MaxBranchesPerProjectInSummary = MaxBranchesPerProjectInSummary,
                    MaxProjectsInSummary = MaxProjectsInSummary,
                    ImportantBranchesInSummary = ImportantBranchesInSummary
                };
        }
    }
}
