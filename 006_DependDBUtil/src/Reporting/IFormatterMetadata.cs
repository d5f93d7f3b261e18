/*
 * Gives the input type that a formatter handles.
 */
using System;

namespace DependDB.Util.Reporting {
	public interface IFormatterMetadata {
		Type InputType { get; }
	}
}
