/*
 * Turns any object into a string.
 */
namespace DependDB.Util.Reporting {
	public interface IObjectFormatter {
		string Format(object obj);
	}
}
