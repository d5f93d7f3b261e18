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
    public partial class CalculationCategory {
        
        private string nameField;
        
        private bool includesDirectField;
        
        private bool includesIndirectField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool includesDirect {
            get {
                return this.includesDirectField;
            }
            set {
                this.includesDirectField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool includesIndirect {
            get {
                return this.includesIndirectField;
            }
            set {
                this.includesIndirectField = value;
            }
        }
    }
}
