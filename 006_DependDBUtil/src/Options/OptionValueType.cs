/*
 * Says whether an option value is None, Optional or Required.
 */
namespace DependDB.Util.Options {
	public enum OptionValueType {
		None,
		Optional,
		Required
	}
}
