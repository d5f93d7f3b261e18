/*
 * Runs a function per key under one shared lock and keeps the key marked with its latest result
 * until Release; running a marked key again first passes the previous result to onOverride.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DependDB.Util
{
    public class OverridingNamedLockExecutor<TKey, TResult>
    {
        readonly object _locker = new object();
        readonly HashSet<TKey> _namedLocks = new HashSet<TKey>();
        readonly Dictionary<TKey, TResult> _results = new Dictionary<TKey, TResult>();

        public void RunLocking(TKey key, Func<TResult> func, Action<TResult> onOverride)
        {
            lock (_locker)
            {
                // If the earlier run threw, the key is marked without a result, so onOverride gets
                // default(TResult).
                if (_namedLocks.Contains(key))
                    onOverride(_results.ContainsKey(key) ? _results[key] : default(TResult));
                else
                    _namedLocks.Add(key);

                _results[key] = func();
            }
        }

        /// <summary>
        /// Release takes the same lock as RunLocking, so it waits for a running func.
        /// </summary>
        public void Release(TKey key)
        {
            lock (_locker)
            {
                _namedLocks.Remove(key);
                _results.Remove(key);
            }
        }
    }
}
