/*
 * An exception type with nothing beyond what Exception has.
 */
using System;

namespace DependDB.Util.Throwing {
	public class ThrowerException : Exception { }
}
