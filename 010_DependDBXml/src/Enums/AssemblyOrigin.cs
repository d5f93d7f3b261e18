using System;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace DependDB.Xml.Enums
{
    /// <remarks/>
    [GeneratedCodeAttribute("XiSD", "1.0.0.0")]
    [SerializableAttribute()]
    [DataContractAttribute(Namespace="http://vendor.example/1.1/DepXML")]
    public enum AssemblyOrigin
    {
        
        /// <remarks/>
        [EnumMemberAttribute()]
        OtherProject,
        
        /// <remarks/>
        [EnumMemberAttribute()]
        OwnProject,
    }
}
