/*
 * A dependency part extended with type, category and description strings that serialize as XML
 * attributes. Its equality adds only dependencyType to the base part's comparison, so hash sets
 * and Distinct treat parts that differ just in category or description as one. The copy
 * constructor lifts a plain DependencyPart into this type.
 */
namespace DependDB.Xml
{
	/// <remarks/>
	[global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://priletor.eu/1.1/DepXML")]
	[global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://priletor.eu/1.1/DepXML")]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("XiSD", "1.0.0.0")]
	[global::System.ComponentModel.DesignerCategoryAttribute("code")]
	[global::System.Diagnostics.DebuggerStepThrough()]
	[global::System.SerializableAttribute()]
	public class TypedDependencyPart : DependDB.Xml.DependencyPart, System.IEquatable<TypedDependencyPart>
	{
		
		private string dependencyTypeField;
		
		private string dependencyCategoryField;
		
		private string dependencyDescriptionField;

		/// <remarks/>
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		[global::System.Xml.Serialization.XmlAttributeAttribute()]
		public string dependencyType
		{
			get
			{
				return this.dependencyTypeField;
			}
			set
			{
				this.dependencyTypeField = value;
			}
		}
		
		/// <remarks/>
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		[global::System.Xml.Serialization.XmlAttributeAttribute()]
		public string dependencyCategory
		{
			get
			{
				return this.dependencyCategoryField;
			}
			set
			{
				this.dependencyCategoryField = value;
			}
		}
		
		/// <remarks/>
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		[global::System.Xml.Serialization.XmlAttributeAttribute()]
		public string dependencyDescription
		{
			get
			{
				return this.dependencyDescriptionField;
			}
			set
			{
				this.dependencyDescriptionField = value;
			}
		}

        public bool Equals(TypedDependencyPart other)
        {
            return base.Equals((DependencyPart) other) &&
                   dependencyType == other.dependencyType;
        }

        public override bool Equals(object obj)
        {
            // Anything that is not a TypedDependencyPart is compared by the base rules alone,
            // ignoring dependencyType.
            if (!(obj is TypedDependencyPart))
                return base.Equals(obj); 

            return Equals((TypedDependencyPart) obj);
        }

        /// <summary>
        /// Matches Equals by mixing in only dependencyType; a null dependencyType makes this throw
        /// NullReferenceException.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode() ^
                   dependencyType.GetHashCode();
        }

        public TypedDependencyPart()
        { }

        /// <summary>
        /// Copies the base fields one by one and leaves all three typed fields null, so
        /// dependencyType must be set before the part is hashed.
        /// </summary>
        public TypedDependencyPart(DependencyPart part)
        {
            this.metadataToken = part.metadataToken;
            this.fullyQualifiedTypeName = part.fullyQualifiedTypeName;
            this.assemblyRef = part.assemblyRef;
            this.assemblyName = part.assemblyName;
            this.sourceFile = part.sourceFile;
            // The Specified flag travels with sourceLine, so the copy writes sourceLine to XML
            // exactly when the source part would.
            this.sourceLineSpecified = part.sourceLineSpecified;
            this.sourceLine = part.sourceLine;
            this.memberSignature = part.memberSignature;
            this.typeType = part.typeType;
            this.GenericTypeParameters = part.GenericTypeParameters;
            this.Item = part.Item;
        }
	}
}
