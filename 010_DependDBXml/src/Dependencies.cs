using System;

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
}
