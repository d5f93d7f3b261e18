using System.ComponentModel.Composition;

namespace DependDB.Util.Reporting {
	/// <summary>
	/// The formatter for any warning that is not a string and that no more specific formatter
	/// handles: its text.
	/// </summary>
	[Export(typeof(IObjectFormatter))]
	[FormatterMetadata(typeof(object))]
	public class ObjectFormatter : IObjectFormatter {
		public string Format(object obj) {
			return obj.ToString();
		}
	}
}
