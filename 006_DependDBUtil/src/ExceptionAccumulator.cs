/*
 * Runs actions and keeps their exceptions of chosen types instead of letting them escape; an
 * exception of any other type is rethrown. Callers make several Run calls and then End, which
 * throws AccumulationFinishedException holding all kept exceptions. RunFatal stops at once with
 * that exception when its action fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DependDB.Util {
	public class ExceptionAccumulator {
		private readonly IList<Exception> _accumulatedExceptions = new List<Exception>();
		private readonly HashSet<Type> _exceptionsToCatch = new HashSet<Type>();

		public ExceptionAccumulator(params Type[] exceptionsToCatch) {
			foreach(Type exceptionType in exceptionsToCatch) {
				// Only Exception and its subclasses are accepted. An empty list gives an
				// accumulator that catches nothing.
				if(exceptionType != typeof(Exception) && !exceptionType.IsSubclassOf(typeof(Exception))) {
					throw new NotSupportedException(string.Format("'{0}' does not derive from 'System.Exception'!", exceptionType));
				}
				_exceptionsToCatch.Add(exceptionType);
			}
		}

		public bool HasExceptions { get { return _accumulatedExceptions.Count > 0; } }
		public IEnumerable<Exception> AccumulatedExceptions { get { return _accumulatedExceptions; } }

		public void Run(Action action) {
			try {
				action();
			} catch(Exception ex) {
				// A type matches when it equals a listed type or derives from one, so listing
				// Exception catches every exception.
				if(!IsExceptionToCatch(ex.GetType())) {
					throw;
				}
				_accumulatedExceptions.Add(ex);
			}
		}

		public void RunFatal(Action action) {
			try {
				action();
			} catch(Exception ex) {
				if(!IsExceptionToCatch(ex.GetType())) {
					throw;
				}
				_accumulatedExceptions.Add(ex);
				// The exception gets this accumulator's own list, not a copy.
				throw new AccumulationFinishedException(_accumulatedExceptions);
			}
		}

		private bool IsExceptionToCatch(Type exceptionType) {
			return _exceptionsToCatch.Any(
				exceptionToCatch => exceptionToCatch == exceptionType || exceptionType.IsSubclassOf(exceptionToCatch));
		}

		public void End() {
			if(HasExceptions) {
				throw new AccumulationFinishedException(_accumulatedExceptions);
			}
		}
	}
}
