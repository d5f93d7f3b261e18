/*
 * Turns an exception into a string.
 */
using System;

namespace DependDB.Util.Reporting {
	public interface IExceptionFormatter {
		string Format(Exception exception);
	}
}
