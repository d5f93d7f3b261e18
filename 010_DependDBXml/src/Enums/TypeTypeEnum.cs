using System;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace DependDB.Xml.Enums
{
    /// <remarks/>
    [GeneratedCodeAttribute("XiSD", "1.0.0.0")]
    [SerializableAttribute()]
    [DataContractAttribute(Namespace="http://vendor.example/1.1/DepXML")]
    public enum TypeTypeEnum
    {
        
        /// <remarks/>
        [EnumMemberAttribute()]
        Interface,
        
        /// <remarks/>
        [EnumMemberAttribute()]
        Class,
        
        /// <remarks/>
        [EnumMemberAttribute()]
        Struct,
        
        /// <remarks/>
        [EnumMemberAttribute()]
        Enum,

        /// <remarks/>
        [EnumMemberAttribute()]
        Assembly,

        /// <remarks/>
        [EnumMemberAttribute()]
        Unknown,

        /// <remarks/>
        [EnumMemberAttribute()]
        TypeSpecification,
    }
}
