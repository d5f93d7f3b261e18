/*
 * Turns one untyped value into another untyped value.
 */
namespace DependDB.Util {
	public interface IConverter {
		object Convert(object value);
	}
}
