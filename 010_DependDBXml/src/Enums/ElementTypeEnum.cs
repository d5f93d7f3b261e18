namespace DependDB.Xml.Enums
{
    /// <remarks/>
    public enum ElementTypeEnum
    {

        /// <remarks/>
        Assembly,

        /// <remarks/>
        Class,

        /// <remarks/>
        Interface,

        /// <remarks/>
        Enum,

        /// <remarks/>
        Struct,

        /// <remarks/>
        Method,

        /// <remarks/>
        Event,

        /// <remarks/>
        Property,

        /// <remarks/>
        Field,
    }
}
