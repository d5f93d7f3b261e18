/*
 * Exception that carries a sequence of earlier exceptions, stored as passed in and read back
 * through AccumulatedExceptions.
 */
using System;
using System.Collections.Generic;

namespace DependDB.Util {
	public class AccumulationFinishedException : Exception {
		private readonly IEnumerable<Exception> _accumulatedExceptions;
		public AccumulationFinishedException(IEnumerable<Exception> accumulatedExceptions) {
			_accumulatedExceptions = accumulatedExceptions;
		}

		public IEnumerable<Exception> AccumulatedExceptions { get { return _accumulatedExceptions; } }
	}
}
