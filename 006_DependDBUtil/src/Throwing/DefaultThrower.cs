/*
 * Handles each exception it is given by throwing it again.
 */
using System;

namespace DependDB.Util.Throwing {
	public class DefaultThrower : Thrower {
		protected override void ProcessException(Exception ex) {
			throw ex;
		}
	}
}
