namespace DependDB.Xml.Summary
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XiSD", "1.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://priletor.eu/1.1/DepXML")]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://priletor.eu/1.1/DepXML")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.SerializableAttribute()]
    public class CategoryCount
    {
        /// <remarks/>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public string category { get; set; }

        /// <remarks/>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public int direct { get; set; }

        /// <remarks/>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public int indirect { get; set; }

        public CategoryCount()
        {
            direct = -1;
            indirect = -1;
        }

        public void AddDirect(int d)
        {
            if (direct<0)
                direct = d; 
            else
                direct += d;
        }

        public void AddIndirect(int i)
        {
            if (indirect<0)
                indirect = i;
            else
                indirect += i;
        }
    }
}
