using System;
using System.Xml.Serialization;

namespace DependDB.Xml.Report
{

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XiSD", "1.0.0.0"), System.SerializableAttribute(), System.Diagnostics.DebuggerStepThroughAttribute(), System.ComponentModel.DesignerCategoryAttribute("code"), System.Xml.Serialization.XmlTypeAttribute(Namespace="http://priletor.eu/1.1/DepXML"), System.Runtime.Serialization.DataContractAttribute(Namespace="http://priletor.eu/1.1/DepXML"), System.Xml.Serialization.XmlRootAttribute(Namespace="http://priletor.eu/1.1/DepXML", IsNullable=true)]
    public class DependencyReport
    {

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Order=0), System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public Assembly[] Assemblies
        {
            get;
            set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Order=1), System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        [System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public Dependency[] Dependencies
        {
            get;
            set;
        }
    }
}
