using System;
using DependDB.Util;

namespace DependDB.Xml.Detail
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XiSD", "1.0.0.0"), System.SerializableAttribute(), System.Diagnostics.DebuggerStepThroughAttribute(), System.ComponentModel.DesignerCategoryAttribute("code"), System.Xml.Serialization.XmlTypeAttribute(Namespace="http://priletor.eu/1.1/DepXML"), System.Runtime.Serialization.DataContractAttribute(Namespace="http://priletor.eu/1.1/DepXML")]
    public class DetailProject : Project
    {
        
        private int idField;

        private sbyte relevancyStatusField;
        
        private string relevancyStatusSourceField;

        public RelevancyStatus RelevancyStatus
        {
            get { return (RelevancyStatus) relevancyStatus; }
        }

        public bool IsLatest
        {
            get { return RelevancyStatus == RelevancyStatus.RelevantForQueries && relevancyStatusSource == null; }
        }

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public sbyte relevancyStatus
        {
            get
            {
                return this.relevancyStatusField;
            }
            set
            {
                this.relevancyStatusField = value;
            }
        }

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string relevancyStatusSource
        {
            get { return this.relevancyStatusSourceField; }
            set { this.relevancyStatusSourceField = value; }
        }
    }
}
