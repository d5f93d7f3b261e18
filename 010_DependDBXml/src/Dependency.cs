using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace DependDB.Xml
{
    [GeneratedCode("XiSD", "1.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThrough()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://priletor.eu/1.1/DepXML")]
    [DataContractAttribute(Namespace = "http://priletor.eu/1.1/DepXML")]
    public class Dependency : IEquatable<Dependency>
    {

        private DependencyPart referencedField;

        private TypedDependencyPart[] dependentsField;



        [XmlElementAttribute(Order = 0)]
        [DataMemberAttribute(Order = 0)]
        public DependencyPart Referenced {
            get {
                return this.referencedField;
            }
            set {
                this.referencedField = value;
            }
        }

        [XmlArrayAttribute(Order = 1)]
        [XmlArrayItemAttribute("Dependent", IsNullable = false)]
        [DataMemberAttribute(Order = 1)]
        public TypedDependencyPart[] Dependents {
            get {
                return this.dependentsField;
            }
            set {
                this.dependentsField = value;
            }
        }

        public bool Equals(Dependency other) {
            return other != null &&
                ((Dependents == null && other.Dependents == null) || (Dependents != null && other.Dependents != null && Dependents.SequenceEqual(other.Dependents))) &&
                Referenced.Equals(other.Referenced);
        }

        public override bool Equals(object obj) {
            return obj is Dependency && Equals((Dependency)obj);
        }

        public override int GetHashCode() {
            return (Dependents != null ? Dependents
                .Select(d => d.GetHashCode())
                .Aggregate(0, (a,b)=> a ^ b) : 0)
                ^ Referenced.GetHashCode();
        }
    }
}
