using System;

namespace DependDB.Xml
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XiSD", "1.0.0.0"), System.SerializableAttribute(), System.Diagnostics.DebuggerStepThroughAttribute(), System.ComponentModel.DesignerCategoryAttribute("code"), System.Xml.Serialization.XmlTypeAttribute(Namespace="http://priletor.eu/1.1/DepXML"), System.Runtime.Serialization.DataContractAttribute(Namespace="http://priletor.eu/1.1/DepXML")]
    public class Project
    {
        
        private string nameField;

        private string branchField;

        private string versionField;

        private int retentionTimeInDaysField;

        private bool retentionTimeInDaysFieldSpecified;

        private string sourceControlUrlField;

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string branch
        {
            get
            {
                return this.branchField;
            }
            set
            {
                this.branchField = value;
            }
        }

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string version
        {
            get
            {
                return this.versionField;
            }
            set
            {
                this.versionField = value;
            }
        }

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int retentionTimeInDays
        {
            get
            {
                return this.retentionTimeInDaysField;
            }
            set
            {
                this.retentionTimeInDaysField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool retentionTimeInDaysSpecified
        {
            get
            {
                return this.retentionTimeInDaysFieldSpecified;
            }
            set
            {
                this.retentionTimeInDaysFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sourceControlUrl
        {
            get
            {
                return this.sourceControlUrlField;
            }
            set
            {
                this.sourceControlUrlField = value;
            }
        }

        public override bool Equals(Object obj)
        {
            if (obj is Project)
            {
                var co = (Project) obj;
                return name == co.name && branch == co.branch && version == co.version;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return (name != null ? name.GetHashCode() : 0) ^ (branch != null ? branch.GetHashCode() : 0) ^ (version != null ? version.GetHashCode() : 0);
        }
    }
}
