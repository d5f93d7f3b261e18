using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace DependDB.Xml.BuildProcessorConfig
{
    [GeneratedCode("XiSD", "1.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThrough()]
    [DesignerCategoryAttribute("code")]
    [DataContractAttribute]
    [XmlTypeAttribute(Namespace = "http://priletor.eu/BuildProcessorConfiguration")]
    [XmlRootAttribute(Namespace = "http://priletor.eu/BuildProcessorConfiguration", IsNullable = true)]
    public class BuildProcessorConfiguration
    {

        private Settings settingsField;

        private ReportGenerator[] reportGeneratorsField;

        private Sender[] sendersField;

        [DataMemberAttribute(Order = 0)]
        [XmlElementAttribute(Order = 0)]
        public Settings Settings
        {
            get
            {
                return this.settingsField;
            }
            set
            {
                this.settingsField = value;
            }
        }

        [DataMemberAttribute(Order = 1)]
        [XmlArrayAttribute(Order = 1)]
        [XmlArrayItemAttribute(IsNullable = false)]
        public ReportGenerator[] ReportGenerators
        {
            get
            {
                return this.reportGeneratorsField;
            }
            set
            {
                this.reportGeneratorsField = value;
            }
        }

        [DataMemberAttribute(Order = 2)]
        [XmlArrayAttribute(Order = 2)]
        [XmlArrayItemAttribute(IsNullable = false)]
        public Sender[] Senders
        {
            get
            {
                return this.sendersField;
            }
            set
            {
                this.sendersField = value;
            }
        }
    }

    [GeneratedCode("XiSD", "1.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThrough()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://priletor.eu/BuildProcessorConfiguration")]
    [XmlIncludeAttribute(typeof(BoolParameter))]
    [XmlIncludeAttribute(typeof(ComplexParameter))]
    [XmlIncludeAttribute(typeof(StringParameter))]
    [DataContractAttribute]
    public abstract class Parameter
    {

        private string nameField;

        [DataMemberAttribute]
        [XmlAttributeAttribute()]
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

        public abstract object GetValue();

    }

    [GeneratedCode("XiSD", "1.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThrough()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://priletor.eu/BuildProcessorConfiguration")]
    [DataContractAttribute]
    public class BoolParameter : Parameter
    {

        private bool valueField;

        [DataMemberAttribute]
        [XmlAttributeAttribute()]
        public bool value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }

        public override object GetValue()
        {
            return this.value;
        }
    }

    [GeneratedCode("XiSD", "1.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThrough()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://priletor.eu/BuildProcessorConfiguration")]
    [DataContractAttribute]
    public class ComplexParameter : Parameter
    {

        private System.Xml.XmlElement anyField;

        [XmlAnyElementAttribute(Order = 0)]
        public System.Xml.XmlElement Any
        {
            get
            {
                return this.anyField;
            }
            set
            {
                this.anyField = value;
            }
        }

        public override object GetValue()
        {
            return this.Any;
        }
    }

    [GeneratedCode("XiSD", "1.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThrough()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://priletor.eu/BuildProcessorConfiguration")]
    [XmlIncludeAttribute(typeof(Sender))]
    [XmlIncludeAttribute(typeof(ReportGenerator))]
    [DataContractAttribute]
    [KnownTypeAttribute(typeof(StringParameter))]
    [KnownTypeAttribute(typeof(ComplexParameter))]
    [KnownTypeAttribute(typeof(BoolParameter))]
    public class Parameterized
    {

        private Parameter[] itemsField;

        [DataMemberAttribute(Order = 0)]
        [XmlElementAttribute("BoolParameter", typeof(BoolParameter), Order = 0)]
        [XmlElementAttribute("ComplexParameter", typeof(ComplexParameter), Order = 0)]
        [XmlElementAttribute("StringParameter", typeof(StringParameter), Order = 0)]
        public Parameter[] Items
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }
    }

    [GeneratedCode("XiSD", "1.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThrough()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://priletor.eu/BuildProcessorConfiguration")]
    [DataContractAttribute]
    public class ReportGenerator : Parameterized
    {

        private string nameField;

        [DataMemberAttribute]
        [XmlAttributeAttribute()]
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
    }

    [GeneratedCode("XiSD", "1.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThrough()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://priletor.eu/BuildProcessorConfiguration")]
    [DataContractAttribute]
    public class Sender : Parameterized
    {

        private string nameField;

        [DataMemberAttribute]
        [XmlAttributeAttribute()]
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
    }

    [GeneratedCode("XiSD", "1.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThrough()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://priletor.eu/BuildProcessorConfiguration")]
    [DataContractAttribute]
    public class StringParameter : Parameter
    {

        private string valueField;

        [DataMemberAttribute]
        [XmlAttributeAttribute()]
        public string value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }

        public override object GetValue()
        {
            return this.value;
        }
    }

    [GeneratedCode("XiSD", "1.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThrough()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://priletor.eu/BuildProcessorConfiguration")]
    [DataContractAttribute]
    public class Settings
    {

        private string projectNameField;

        private string projectBranchField;

        private string projectVersionField;

        private int retentionTimeField;

        private string sourceDirectoryRootField;

        private string sourceControlUrlTemplateField;

        private string[] projectAssemblyFilesField;

        private string[] referencedAssemblyDirectoriesField;

        private NotificationAddresses notificationAddressesField;

        [DataMemberAttribute(Order = 0)]
        [XmlElementAttribute(Order = 0)]
        public string ProjectName
        {
            get
            {
                return this.projectNameField;
            }
            set
            {
                this.projectNameField = value;
            }
        }

        [DataMemberAttribute(Order = 1)]
        [XmlElementAttribute(Order = 1)]
        public string ProjectBranch
        {
            get
            {
                return this.projectBranchField;
            }
            set
            {
                this.projectBranchField = value;
            }
        }

        [DataMemberAttribute(Order = 2)]
        [XmlElementAttribute(Order = 2)]
        public string ProjectVersion
        {
            get
            {
                return this.projectVersionField;
            }
            set
            {
                this.projectVersionField = value;
            }
        }

        [DataMemberAttribute(Order = 3)]
        [XmlElementAttribute(Order = 3)]
        public int RetentionTime
        {
            get
            {
                return this.retentionTimeField;
            }
            set
            {
                this.retentionTimeField = value;
            }
        }

        [DataMemberAttribute(Order = 4)]
        [XmlElementAttribute(Order = 4)]
        public string SourceDirectoryRoot
        {
            get
            {
                return this.sourceDirectoryRootField;
            }
            set
            {
                this.sourceDirectoryRootField = value;
            }
        }

        [DataMemberAttribute(Order = 5)]
        [XmlElementAttribute(Order = 5)]
        public string SourceControlUrlTemplate
        {
            get
            {
                return this.sourceControlUrlTemplateField;
            }
            set
            {
                this.sourceControlUrlTemplateField = value;
            }
        }

        [DataMemberAttribute(Order = 6)]
        [XmlArrayAttribute(Order = 6)]
        [XmlArrayItemAttribute("Assembly", IsNullable = false)]
        public string[] ProjectAssemblyFiles
        {
            get
            {
                return this.projectAssemblyFilesField;
            }
            set
            {
                this.projectAssemblyFilesField = value;
            }
        }

        [DataMemberAttribute(Order = 7)]
        [XmlArrayAttribute(Order = 7)]
        [XmlArrayItemAttribute("Directory", IsNullable = false)]
        public string[] ReferencedAssemblyDirectories
        {
            get
            {
                return this.referencedAssemblyDirectoriesField;
            }
            set
            {
                this.referencedAssemblyDirectoriesField = value;
            }
        }

        [DataMemberAttribute(Order = 8)]
        [XmlElementAttribute(Order = 8)]
        public NotificationAddresses NotificationAddresses
        {
            get
            {
                return this.notificationAddressesField;
            }
            set
            {
                this.notificationAddressesField = value;
            }
        }
    }

    [GeneratedCode("XiSD", "1.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThrough()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://priletor.eu/BuildProcessorConfiguration")]
    [DataContractAttribute]
    public class NotificationAddresses
    {

        private string toField;

        private string[] ccField;

        [DataMemberAttribute(Order = 0)]
        [XmlElementAttribute(Order = 0)]
        public string To
        {
            get
            {
                return this.toField;
            }
            set
            {
                this.toField = value;
            }
        }

        [DataMemberAttribute(Order = 1)]
        [XmlElementAttribute("Cc", Order = 1)]
        public string[] Cc
        {
            get
            {
                return this.ccField;
            }
            set
            {
                this.ccField = value;
            }
        }
    }

    [GeneratedCode("XiSD", "1.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThrough()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://priletor.eu/BuildProcessorConfiguration")]
    [DataContractAttribute]
    public class AssemblyList
    {

        private string[] assemblyField;

        [DataMemberAttribute(Order = 0)]
        [XmlElementAttribute("Assembly", Order = 0)]
        public string[] Assembly
        {
            get
            {
                return this.assemblyField;
            }
            set
            {
                this.assemblyField = value;
            }
        }
    }

    [GeneratedCode("XiSD", "1.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThrough()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://priletor.eu/BuildProcessorConfiguration")]
    [DataContractAttribute]
    public class DirectoryList
    {

        private string[] directoryField;

        [DataMemberAttribute(Order = 0)]
        [XmlElementAttribute("Directory", Order = 0)]
        public string[] Directory
        {
            get
            {
                return this.directoryField;
            }
            set
            {
                this.directoryField = value;
            }
        }
    }

    [GeneratedCode("XiSD", "1.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThrough()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://priletor.eu/BuildProcessorConfiguration")]
    [DataContractAttribute]
    public class Senders
    {

        private Sender[] senderField;

        [DataMemberAttribute(Order = 0)]
        [XmlElementAttribute("Sender", Order = 0)]
        public Sender[] Sender
        {
            get
            {
                return this.senderField;
            }
            set
            {
                this.senderField = value;
            }
        }
    }

    [GeneratedCode("XiSD", "1.0.0.0")]
    [SerializableAttribute()]
    [DebuggerStepThrough()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://priletor.eu/BuildProcessorConfiguration")]
    [DataContractAttribute]
    public class ReportGenerators
    {

        private ReportGenerator[] reportGeneratorField;

        [DataMemberAttribute(Order = 0)]
        [XmlElementAttribute("ReportGenerator", Order = 0)]
        public ReportGenerator[] ReportGenerator
        {
            get
            {
                return this.reportGeneratorField;
            }
            set
            {
                this.reportGeneratorField = value;
            }
        }
    }
}
