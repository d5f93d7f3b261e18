using System;
using System.Xml.Serialization;

namespace DependDB.Xml
{

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XiSD", "1.0.0.0"), System.SerializableAttribute(), System.Diagnostics.DebuggerStepThroughAttribute(), System.ComponentModel.DesignerCategoryAttribute("code"), System.Xml.Serialization.XmlTypeAttribute(Namespace="http://priletor.eu/1.1/DepXML"), System.Runtime.Serialization.DataContractAttribute(Namespace="http://priletor.eu/1.1/DepXML")]
    public class Dependencies
    {

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Dependency", Order=0), System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public Dependency[] Dependency
        {
            get;
            set;
        }
    }

    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XiSD", "1.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://priletor.eu/1.1/DepXML")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://priletor.eu/1.1/DepXML")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.SerializableAttribute()]
    public class ReverseDependencies
    {
        
        private ReverseDependency[] reverseDependencyField;
        
        /// <remarks/>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        [global::System.Xml.Serialization.XmlElementAttribute("ReverseDependency", Order=0)]
        public ReverseDependency[] ReverseDependency
        {
            get
            {
                return this.reverseDependencyField;
            }
            set
            {
                this.reverseDependencyField = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://priletor.eu/1.1/DepXML")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://priletor.eu/1.1/DepXML")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.SerializableAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("XiSD", "1.0.0.0")]
    public class ReverseDependency
    {
        
        private DependencyPart dependentField;
        
        private TypedDependencyPart[] referencedsField;
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute(Order=0)]
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public DependencyPart Dependent
        {
            get
            {
                return this.dependentField;
            }
            set
            {
                this.dependentField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlArrayAttribute(Order=1)]
        [global::System.Xml.Serialization.XmlArrayItemAttribute("Referenced", IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public TypedDependencyPart[] Referenceds
        {
            get
            {
                return this.referencedsField;
            }
            set
            {
                this.referencedsField = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("XiSD", "1.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://priletor.eu/1.1/DepXML")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://priletor.eu/1.1/DepXML")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.SerializableAttribute()]
    public class Referenceds
    {
        
        private TypedDependencyPart[] referencedField;
        
        /// <remarks/>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        [global::System.Xml.Serialization.XmlElementAttribute("Referenced", Order=0)]
        public TypedDependencyPart[] Referenced
        {
            get
            {
                return this.referencedField;
            }
            set
            {
                this.referencedField = value;
            }
        }
    }
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("XiSD", "1.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://priletor.eu/1.1/DepXML")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://priletor.eu/1.1/DepXML")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.SerializableAttribute()]
    public class Dependents
    {
        
        private TypedDependencyPart[] dependentField;
        
        /// <remarks/>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        [global::System.Xml.Serialization.XmlElementAttribute("Dependent", Order=0)]
        public TypedDependencyPart[] Dependent
        {
            get
            {
                return this.dependentField;
            }
            set
            {
                this.dependentField = value;
            }
        }
    }
}
