/*
 * Runs the subclass's ProcessException hook on the exception and then always throws
 * ThrowerException, so Throw never returns normally.
 */
using System;

namespace DependDB.Util.Throwing {
    public abstract class Thrower : IThrower {
        protected abstract void ProcessException(Exception ex);

        public void Throw(Exception ex) {
            ProcessException(ex);
            throw new ThrowerException();
        }
    }
}
