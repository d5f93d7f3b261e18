namespace DependDB.Xml.Summary
{
    using System;
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XiSD", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://depxml.example/1.1/DepXML")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://depxml.example/1.1/DepXML")]
    public partial class DependentProjects {
        
        private DependentProject[] dependentProjectField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DependentProject", Order=0)]
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public DependentProject[] DependentProject {
            get {
                return this.dependentProjectField;
            }
            set {
                this.dependentProjectField = value;
            }
        }
    }
}
