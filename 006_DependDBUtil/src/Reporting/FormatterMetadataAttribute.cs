using System;
using System.ComponentModel.Composition;

namespace DependDB.Util.Reporting {
	/// <summary>
	/// Names the input type of an exported formatter as MEF metadata; the class carries its own Export.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	[MetadataAttribute]
	public class FormatterMetadataAttribute : Attribute, IFormatterMetadata {
		public FormatterMetadataAttribute(Type inputType) {
			InputType = inputType;
		}

		public Type InputType { get; private set; }
	}
}
