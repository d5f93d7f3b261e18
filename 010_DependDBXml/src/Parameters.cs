namespace DependDB.Xml
{
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XiSD", "1.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://priletor.eu/1.1/DepXML")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://priletor.eu/1.1/DepXML")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.SerializableAttribute()]
    public class Parameters
    {
        
        private Parameter[] parameterField;
        
        /// <remarks/>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        [global::System.Xml.Serialization.XmlElementAttribute("Parameter", Order=0)]
        public Parameter[] Parameter
        {
            get
            {
                return this.parameterField;
            }
            set
            {
                this.parameterField = value;
            }
        }
    }
}
