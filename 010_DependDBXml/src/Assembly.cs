using System;
using DependDB.Xml.Enums;

namespace DependDB.Xml
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XiSD", "1.0.0.0"), System.SerializableAttribute(), System.Diagnostics.DebuggerStepThroughAttribute(), System.ComponentModel.DesignerCategoryAttribute("code"), System.Xml.Serialization.XmlTypeAttribute(Namespace="http://priletor.eu/1.1/DepXML"), System.Runtime.Serialization.DataContractAttribute(Namespace="http://priletor.eu/1.1/DepXML")]
    public class Assembly : IEquatable<Assembly>
{
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(), System.Runtime.Serialization.DataMemberAttribute()]
        public int id
        {
            get;
            set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(), System.Runtime.Serialization.DataMemberAttribute()]
        public string name
        {
            get;
            set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(), System.Runtime.Serialization.DataMemberAttribute()]
        public string version
        {
            get;
            set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(), System.Runtime.Serialization.DataMemberAttribute()]
        public string culture
        {
            get;
            set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(), System.Runtime.Serialization.DataMemberAttribute()]
        public string publicKeyToken
        {
            get;
            set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(), System.Runtime.Serialization.DataMemberAttribute()]
        public AssemblyOrigin origin
        {
            get;
            set;
        }

        public bool Equals(Assembly other)
        {
            return name == other.name &&
                   culture == other.culture &&
                   publicKeyToken == other.publicKeyToken &&
                   version == other.version;
        }

        public override bool Equals(Object obj)
        {
            return obj is Assembly && Equals((Assembly)obj);
        }

        public override int GetHashCode()
        {
            return (name != null ? name.GetHashCode() : 0) ^
                   (culture != null ? culture.GetHashCode() : 0) ^
                   (publicKeyToken != null ? publicKeyToken.GetHashCode() : 0) ^
                   (version != null ? version.GetHashCode() : 0);
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XiSD", "1.0.0.0"), System.SerializableAttribute(), System.Diagnostics.DebuggerStepThroughAttribute(), System.ComponentModel.DesignerCategoryAttribute("code"), System.Xml.Serialization.XmlTypeAttribute(Namespace="http://priletor.eu/1.1/DepXML"), System.Runtime.Serialization.DataContractAttribute(Namespace="http://priletor.eu/1.1/DepXML")]
    public class Assemblies
    {

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Assembly", Order=0), System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public Assembly[] Assembly
        {
            get;
            set;
        }
    }
}
