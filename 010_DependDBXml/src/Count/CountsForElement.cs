using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace DependDB.Xml.Count
{
    [GeneratedCode("XiSD", "1.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThrough()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://priletor.eu/1.1/DepXML")]
    [XmlRootAttribute(Namespace = "http://priletor.eu/1.1/DepXML", IsNullable = true)]
    [DataContractAttribute(Namespace = "http://priletor.eu/1.1/DepXML")]
    public class DependencyCount
    {

        private CountsForElement[] countsForElementField;

        [XmlElementAttribute("CountsForElement", Order = 0)]
        [DataMemberAttribute(Order = 0)]
        public CountsForElement[] CountsForElement
        {
            get
            {
                return this.countsForElementField;
            }
            set
            {
                this.countsForElementField = value;
            }
        }
    }

    [GeneratedCode("XiSD", "1.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThrough()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://priletor.eu/1.1/DepXML")]
    [DataContractAttribute(Namespace = "http://priletor.eu/1.1/DepXML")]
    public class CountsForElement
    {

        private Element elementField;

        private int projectCountField;

        private int dependencyCountField;

        private bool isUnclaimedField;

        [XmlElementAttribute(Order = 0)]
        [DataMemberAttribute(Order = 0)]
        public Element Element
        {
            get
            {
                return this.elementField;
            }
            set
            {
                this.elementField = value;
            }
        }

        [XmlAttributeAttribute()]
        [DataMemberAttribute]
        public int projectCount
        {
            get
            {
                return this.projectCountField;
            }
            set
            {
                this.projectCountField = value;
            }
        }

        [XmlAttributeAttribute()]
        [DataMemberAttribute]
        public int dependencyCount
        {
            get
            {
                return this.dependencyCountField;
            }
            set
            {
                this.dependencyCountField = value;
            }
        }

        [XmlAttributeAttribute()]
        [DataMemberAttribute]
        public bool isUnclaimed
        {
            get
            {
                return this.isUnclaimedField;
            }
            set
            {
                this.isUnclaimedField = value;
            }
        }
    }
}
