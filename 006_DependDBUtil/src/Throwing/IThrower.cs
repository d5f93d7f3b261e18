/*
 * Takes an exception and throws it or processes it.
 */
using System;

namespace DependDB.Util.Throwing {
	public interface IThrower {
		void Throw(Exception ex);
	}
}
