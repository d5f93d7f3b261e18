namespace DependDB.Xml.Summary
{
    using System;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("XiSD", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://depxml.example/1.1/DepXML")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://depxml.example/1.1/DepXML", IsNullable=true)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://depxml.example/1.1/DepXML")]
    public partial class DependencySummary {
        
        private CalculationCategory[] calculationCategoriesField;

        private DependenciesForElement[] dependenciesForElementField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        [System.Xml.Serialization.XmlArray(Order=0)]
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public CalculationCategory[] CalculationCategories {
            get {
                return this.calculationCategoriesField;
            }
            set {
                this.calculationCategoriesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DependenciesForElement", Order=1)]
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public DependenciesForElement[] DependenciesForElement {
            get {
                return this.dependenciesForElementField;
            }
            set {
                this.dependenciesForElementField = value;
            }
        }
    }
}
