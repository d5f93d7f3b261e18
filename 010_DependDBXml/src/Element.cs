using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using DependDB.Util;
using DependDB.Xml.Enums;

namespace DependDB.Xml
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XiSD", "1.0.0.0"), System.SerializableAttribute(), System.Diagnostics.DebuggerStepThroughAttribute(), System.ComponentModel.DesignerCategoryAttribute("code"), System.Xml.Serialization.XmlTypeAttribute(Namespace="http://priletor.eu/1.1/DepXML"), KnownType(typeof(Property)), KnownType(typeof(Method)), KnownType(typeof(Event)), KnownType(typeof(Field)), DataContractAttribute(Namespace="http://priletor.eu/1.1/DepXML"), System.Xml.Serialization.XmlInclude(typeof(DependencyPart)), System.Xml.Serialization.XmlInclude(typeof(TypedDependencyPart))]
    public class Element : IEquatable<Element>
    {
        private GenericParameter[] genericTypeParametersField;

        private Member itemField;

        private int assemblyRefField;

        private string assemblyNameField;

        private string fullyQualifiedTypeNameField;

        private string memberSignatureField;

        private TypeTypeEnum typeTypeField;

        private int metadataTokenField;

        // A cache of memberSignature parsed; not carried when the element crosses an AppDomain.
        [NonSerialized]
        private DependDB.Util.MethodSignatures.Signature _signatureType;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Order=0), System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false), System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public GenericParameter[] GenericTypeParameters
        {
            get
            {
                return this.genericTypeParametersField;
            }
            set
            {
                this.genericTypeParametersField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Event", typeof(Event), Order=1), System.Xml.Serialization.XmlElementAttribute("Field", typeof(Field), Order=1), System.Xml.Serialization.XmlElementAttribute("Method", typeof(Method), Order=1), System.Xml.Serialization.XmlElementAttribute("Property", typeof(Property), Order=1), System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public Member Item
        {
            get
            {
                return this.itemField;
            }
            set
            {
                this.itemField = value;
            }
        }

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int assemblyRef
        {
            get
            {
                return this.assemblyRefField;
            }
            set
            {
                this.assemblyRefField = value;
            }
        }

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string assemblyName
        {
            get
            {
                return this.assemblyNameField;
            }
            set
            {
                this.assemblyNameField = value;
            }
        }

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string fullyQualifiedTypeName
        {
            get
            {
                return this.fullyQualifiedTypeNameField;
            }
            set
            {
                this.fullyQualifiedTypeNameField = value;
            }
        }

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string memberSignature
        {
            get
            {
                return this.memberSignatureField;
            }
            set
            {
                this.memberSignatureField = value;
            }
        }

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public TypeTypeEnum typeType
        {
            get
            {
                return this.typeTypeField;
            }
            set
            {
                this.typeTypeField = value;
            }
        }

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int metadataToken
        {
            get
            {
                return this.metadataTokenField;
            }
            set
            {
                this.metadataTokenField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public MemberTypeEnum MemberType
        {
            get
            {
                if (Item == null)
                    return MemberTypeEnum.None;
                if (Item is Method) return MemberTypeEnum.Method;
                if (Item is Property) return MemberTypeEnum.Property;
                if (Item is Event) return MemberTypeEnum.Event;
                if (Item is Field) return MemberTypeEnum.Field;
                return MemberTypeEnum.None;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ElementTypeEnum ElementType
        {
            get
            {
                if (MemberType == MemberTypeEnum.None)
                {
                    switch (this.typeType)
                    {
                        case TypeTypeEnum.Assembly:
                            return ElementTypeEnum.Assembly;
                        case TypeTypeEnum.Class:
                            return ElementTypeEnum.Class;
                        case TypeTypeEnum.Interface:
                            return ElementTypeEnum.Interface;
                        case TypeTypeEnum.Enum:
                            return ElementTypeEnum.Enum;
                        case TypeTypeEnum.Struct:
                            return ElementTypeEnum.Struct;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
                switch (MemberType)
                {
                    case MemberTypeEnum.Method:
                        return ElementTypeEnum.Method;
                    case MemberTypeEnum.Property:
                        return ElementTypeEnum.Property;
                    case MemberTypeEnum.Event:
                        return ElementTypeEnum.Event;
                    case MemberTypeEnum.Field:
                        return ElementTypeEnum.Field;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public DependDB.Util.MethodSignatures.Signature SignatureType
        {
            get
            {
                return _signatureType ?? (_signatureType = DependDB.Util.MethodSignatures.MethodSignatureHelpers.GetSignatureTypeFromSignature(memberSignature));
            }
        }

        public bool Equals(Element other)
        {
            return assemblyName == other.assemblyName &&
                   fullyQualifiedTypeName == other.fullyQualifiedTypeName &&
                   memberSignature == other.memberSignature;
        }

        public override bool Equals(Object obj)
        {
            return obj is Element && Equals((Element)obj);
        }

        public override int GetHashCode()
        {
            return (fullyQualifiedTypeName != null ? fullyQualifiedTypeName.GetHashCode() : 0) ^
                   (memberSignature != null ? memberSignature.GetHashCode() : 0);
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XiSD", "1.0.0.0"), System.SerializableAttribute(), System.Diagnostics.DebuggerStepThroughAttribute(), System.ComponentModel.DesignerCategoryAttribute("code"), System.Xml.Serialization.XmlTypeAttribute(Namespace="http://priletor.eu/1.1/DepXML"), DataContractAttribute(Namespace="http://priletor.eu/1.1/DepXML"), System.Xml.Serialization.XmlInclude(typeof(TypedDependencyPart))]
    public class DependencyPart : Element, IEquatable<DependencyPart>
    {
        private string _uniqueSignature;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(), System.Runtime.Serialization.DataMemberAttribute()]
        public string sourceFile
        {
            get;
            set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(), System.Runtime.Serialization.DataMemberAttribute()]
        public int sourceLine
        {
            get;
            set;
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool sourceLineSpecified
        {
            get;
            set;
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string UniqueSignature
        {
            get
            {
                return _uniqueSignature ?? (_uniqueSignature = Xml.UniqueSignatureBuilders.XmlUniqueSignatureBuilder.GetSignature(this));
            }
        }

        public bool Equals(DependencyPart other)
        {
            return assemblyRef == other.assemblyRef &&
                   fullyQualifiedTypeName == other.fullyQualifiedTypeName &&
                   MemberType == other.MemberType &&
                   UniqueSignature == other.UniqueSignature;
        }

        public override bool Equals(Object obj)
        {
            return obj is DependencyPart && Equals((DependencyPart)obj);
        }

        public override int GetHashCode()
        {
            return assemblyRef.GetHashCode() ^
                   (fullyQualifiedTypeName != null ? fullyQualifiedTypeName.GetHashCode() : 0) ^
                   MemberType.GetHashCode() ^
                   UniqueSignature.GetHashCode();
        }

        public override string ToString()
        {
            if (MemberType == MemberTypeEnum.None)
                return fullyQualifiedTypeName;
            return fullyQualifiedTypeName + "." + UniqueSignature;
        }

        public int GenericTypeParameterCount
        {
            get { return GenericTypeParameters == null ? 0 : GenericTypeParameters.Length; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XiSD", "1.0.0.0"), System.SerializableAttribute(), System.Diagnostics.DebuggerStepThroughAttribute(), System.ComponentModel.DesignerCategoryAttribute("code"), System.Xml.Serialization.XmlTypeAttribute(Namespace="http://priletor.eu/1.1/DepXML"), System.Runtime.Serialization.DataContractAttribute(Namespace="http://priletor.eu/1.1/DepXML")]
    public class GenericParameter
    {

        private int indexField;

        private string nameField;

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int index
        {
            get
            {
                return this.indexField;
            }
            set
            {
                this.indexField = value;
            }
        }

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

        public override bool Equals(Object obj)
        {
            if (!(obj is GenericParameter)) return false;
            var g = (GenericParameter) obj;
            return index == g.index && name == g.name;
        }

        public override int GetHashCode()
        {
            return index.GetHashCode() ^ (name != null ? name.GetHashCode() : 0);
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XiSD", "1.0.0.0"), System.SerializableAttribute(), System.Diagnostics.DebuggerStepThroughAttribute(), System.ComponentModel.DesignerCategoryAttribute("code"), System.Xml.Serialization.XmlTypeAttribute(Namespace="http://priletor.eu/1.1/DepXML"), DataContractAttribute(Namespace="http://priletor.eu/1.1/DepXML"), System.Xml.Serialization.XmlInclude(typeof(Property)), System.Xml.Serialization.XmlInclude(typeof(Method)), System.Xml.Serialization.XmlInclude(typeof(Event)), System.Xml.Serialization.XmlInclude(typeof(Field))]
    public class Member
    {

        private bool isStaticField;

        private bool isSpecialNameField;

        private string nameField;

        private string typeField;

        private int metadataTokenField;

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool isStatic
        {
            get
            {
                return this.isStaticField;
            }
            set
            {
                this.isStaticField = value;
            }
        }

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool isSpecialName
        {
            get
            {
                return this.isSpecialNameField;
            }
            set
            {
                this.isSpecialNameField = value;
            }
        }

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
        public string type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int metadataToken
        {
            get
            {
                return this.metadataTokenField;
            }
            set
            {
                this.metadataTokenField = value;
            }
        }

        public override bool Equals(Object obj)
        {
            if (!(obj is Member)) return false;
            Member m = (Member) obj;
            return name.Equals(m.name) && type.Equals(m.type) && isSpecialName == m.isSpecialName && isStatic == m.isStatic;
        }

        public override int GetHashCode()
        {
            return name.GetHashCode() ^ type.GetHashCode() ^ isSpecialName.GetHashCode() ^ isStatic.GetHashCode();
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XiSD", "1.0.0.0"), System.SerializableAttribute(), System.Diagnostics.DebuggerStepThroughAttribute(), System.ComponentModel.DesignerCategoryAttribute("code"), System.Xml.Serialization.XmlTypeAttribute(Namespace="http://priletor.eu/1.1/DepXML"), DataContractAttribute(Namespace="http://priletor.eu/1.1/DepXML")]
    public class Event : Member
    {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XiSD", "1.0.0.0"), System.SerializableAttribute(), System.Diagnostics.DebuggerStepThroughAttribute(), System.ComponentModel.DesignerCategoryAttribute("code"), System.Xml.Serialization.XmlTypeAttribute(Namespace="http://priletor.eu/1.1/DepXML"), DataContractAttribute(Namespace="http://priletor.eu/1.1/DepXML")]
    public class Field : Member
    {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XiSD", "1.0.0.0"), System.SerializableAttribute(), System.Diagnostics.DebuggerStepThroughAttribute(), System.ComponentModel.DesignerCategoryAttribute("code"), System.Xml.Serialization.XmlTypeAttribute(Namespace="http://priletor.eu/1.1/DepXML"), DataContractAttribute(Namespace="http://priletor.eu/1.1/DepXML")]
    public class Property : Member
    {

        private Parameter[] parametersField;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Order=0), System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false), System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public Parameter[] Parameters
        {
            get
            {
                return this.parametersField;
            }
            set
            {
                this.parametersField = value;
            }
        }

        public override bool Equals(Object obj)
        {
            if (!(obj is Property)) return false;
            var p = (Property) obj;
            return base.Equals(p) && ((Parameters == null && p.Parameters == null) || (Parameters != null && p.Parameters != null && Parameters.SequenceEqual(p.Parameters)));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode() ^
                (Parameters != null ? Parameters.Aggregate(0, (h, x) => h ^ x.GetHashCode()) : 0);
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XiSD", "1.0.0.0"), System.SerializableAttribute(), System.Diagnostics.DebuggerStepThroughAttribute(), System.ComponentModel.DesignerCategoryAttribute("code"), System.Xml.Serialization.XmlTypeAttribute(Namespace="http://priletor.eu/1.1/DepXML"), DataContractAttribute(Namespace="http://priletor.eu/1.1/DepXML")]
    public class Parameter
    {

        private string nameField;

        private string typeField;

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
        public string type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        public override bool Equals(Object obj)
        {
            if (!(obj is Parameter)) return false;
            var p = (Parameter) obj;
            return name == p.name && type == p.type;
        }

        public override int GetHashCode()
        {
            return (name != null ? name.GetHashCode() : 0) ^ (type != null ? type.GetHashCode() : 0);
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XiSD", "1.0.0.0"), System.SerializableAttribute(), System.Diagnostics.DebuggerStepThroughAttribute(), System.ComponentModel.DesignerCategoryAttribute("code"), System.Xml.Serialization.XmlTypeAttribute(Namespace="http://priletor.eu/1.1/DepXML"), DataContractAttribute(Namespace="http://priletor.eu/1.1/DepXML")]
    public class Method : Member
    {

        private GenericParameter[] genericParametersField;

        private Parameter[] parametersField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Order=0), System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false), System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public GenericParameter[] GenericParameters
        {
            get
            {
                return this.genericParametersField;
            }
            set
            {
                this.genericParametersField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Order=1), System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false), System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public Parameter[] Parameters
        {
            get
            {
                return this.parametersField;
            }
            set
            {
                this.parametersField = value;
            }
        }

        public override bool Equals(Object obj)
        {
            if (!(obj is Method)) return false;
            var p = (Method)obj;
            return base.Equals(p) && 
                ((Parameters == null && p.Parameters == null) || (Parameters != null && p.Parameters != null && Parameters.SequenceEqual(p.Parameters))) &&
                ((GenericParameters == null && p.GenericParameters == null) || (GenericParameters != null && p.GenericParameters != null && GenericParameters.SequenceEqual(p.GenericParameters)));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode() ^
                (GenericParameters != null ? GenericParameters.Aggregate(0, (h, x) => h ^ x.GetHashCode()) : 0) ^
                (Parameters != null ? Parameters.Aggregate(0, (h, x) => h ^ x.GetHashCode()) : 0);
        }

        public int ParameterCount
        {
            get { return Parameters == null ? 0 : Parameters.Length; }
        }

        public int GenericParameterCount
        {
            get { return GenericParameters == null ? 0 : GenericParameters.Length; }
        }
    }
}
