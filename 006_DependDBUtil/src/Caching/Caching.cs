/*
 * Keeps objects by key in Cache<TK>, which guards its dictionary with a lock. After each change or
 * successful lookup, and outside that lock, it tells the strategy it registered in its
 * constructor. SimpleCaching tracks access times per key. When an add finds the tracked count at
 * its limit, it evicts the least recently accessed keys through Cache.Remove, which notifies it
 * back to drop their records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;

namespace DependDB.Util.Caching
{
    /// <summary>
    /// Implements a caching strategy.  Listens to the cache.
    /// </summary>
    public interface ICachingStrategy<TK>
    {
        /// <summary>
        /// Registers a cache to the strategy.
        /// </summary>
        void Register(Cache<TK> cache);

        /// <summary>
        /// Cache calls these after its dictionary has changed or a lookup has succeeded; a strategy
        /// may call back into the cache from them.
        /// </summary>
        void NotifyElementAdded(TK key, object value);
        void NotifyElementAccessed(TK key);
        void NotifyElementRemoved(TK key);
        void NotifyElementsCleared();
    }

    public class Cache<TK>
    {
        readonly ICachingStrategy<TK> _strategy;
        readonly ILog s_log = LogManager.GetLogger(typeof(Cache<TK>));
        readonly IDictionary<TK, object> _cache = new Dictionary<TK, object>();
        readonly object _locker = new object();

        public Cache(ICachingStrategy<TK> strategy)
        {
            _strategy = strategy;
            // The strategy receives the cache before any element exists; SimpleCaching throws
            // InvalidOperationException if it is registered with a second cache.
            _strategy.Register(this);
        }

        public void Add(TK key, object value)
        {
            lock (_locker)
            {
                // A repeated key is only logged: the new value replaces the old one and the
                // strategy is notified again.
                if (_cache.ContainsKey(key))
                {
                    // this is less suprising in tests when caching is enabled...
                    // but still logged for later "not supposed to happen" debugging :-)
                    if (_cache[key] == value)
                        s_log.DebugFormat("Caching: For the key '{0}' the same value was added twice!", key);
                    else
                        s_log.DebugFormat("Caching: For the key '{0}' two different values were added (the second one will survive)!", key);
                }

                _cache[key] = value;
            }

            // SimpleCaching may evict entries from inside this call, through Remove or Clear on
            // this same cache.
            _strategy.NotifyElementAdded(key, value);
        }

        public void Remove(TK key)
        {
            lock (_locker)
                _cache.Remove(key);

            _strategy.NotifyElementRemoved(key);
        }

        public void Clear()
        {
            lock (_locker)
                _cache.Clear();

            _strategy.NotifyElementsCleared();
            s_log.Info("Local cache was cleared!");
        }

        public bool TryGetValue(TK key, out object value)
        {
            bool result;
            lock (_locker)
                result = _cache.TryGetValue(key, out value);
            // Misses are not reported, so only successful reads refresh an entry's access time.
            if (result)
                _strategy.NotifyElementAccessed(key);
            return result;
        }

        /// <summary>
        /// A copy of the keys, taken under the lock.
        /// </summary>
        public ICollection<TK> Keys
        {
            // Copying lets callers enumerate while other threads keep changing the cache.
            get { lock (_locker) return _cache.Keys.ToList(); }
        }
    }

    class CacheEntry<TK>
    {
        public DateTime EntryTime { get; private set; }
        public DateTime LastAccessTime { get; private set; }
        public TK Key { get; private set; }

        public object Payload { get; set; }

        public CacheEntry(TK key)
        {
            Key = key;
            // Both times start equal, in UTC; NotifyAccess moves only LastAccessTime, which is
            // what eviction orders by.
            LastAccessTime = EntryTime = DateTime.Now.ToUniversalTime();
        }

        public void NotifyAccess()
        {
            LastAccessTime = DateTime.Now.ToUniversalTime();
        }
    }

    public class SimpleCaching<TK> : ICachingStrategy<TK>
    {
        readonly static ILog s_log = LogManager.GetLogger(typeof(SimpleCaching<TK>));
        readonly object _cacheReferencesLocker = new object();
        readonly List<CacheEntry<TK>> _cacheReferences = new List<CacheEntry<TK>>();
        Cache<TK> _cache;
        long _maxCacheSize;

        public SimpleCaching(long maxCacheSize)
        {
            UpdateCacheSize(maxCacheSize);
        }

        public void Register(Cache<TK> cache)
        {
            if (_cache != null)
                throw new InvalidOperationException("A cache was already registered for this caching strategy to manage");
            _cache = cache;
        }

        public void NotifyElementAdded(TK key, object value)
        {
            AddCacheEntry(key, value);
        }

        public void NotifyElementAccessed(TK key)
        {
            UpdateCacheEntry(key);
        }

        public void NotifyElementRemoved(TK key)
        {
            RemoveCacheEntry(key);
        }

        public void NotifyElementsCleared()
        {
            ClearReferences();
        }

        CacheEntry<TK> GetEntryForCache(TK key)
        {
            lock (_cacheReferencesLocker)
                return _cacheReferences.SingleOrDefault(e => e.Key.Equals(key));
        }

        void AddCacheEntry(TK key, object payload)
        {
            // Removing first keeps one tracking entry per key; cleanup then makes room before the
            // new entry. All three run under the lock, so two adds of one key cannot both add.
            lock (_cacheReferencesLocker)
            {
                RemoveCacheEntry(key);
                CleanUpCache();
                _cacheReferences.Add(new CacheEntry<TK>(key) { Payload = payload });
            }
            s_log.Debug("adding " + payload + " to cache");
        }

        void UpdateCacheEntry(TK key)
        {
            var entry = GetEntryForCache(key);
            if (entry != null)
                entry.NotifyAccess();
        }

        void RemoveCacheEntry(TK key)
        {
            // Keys that are not tracked are ignored, so a Remove notification for them has no
            // effect.
            var entry = GetEntryForCache(key);
            if (entry != null)
            {
                lock (_cacheReferencesLocker)
                    _cacheReferences.Remove(entry);
                s_log.Debug("removing " + entry.Payload + " from cache");
            }
        }

        void CleanUpCache()
        {
            IEnumerable<CacheEntry<TK>> entriesToBeCleaned;

            // Cache.Clear calls NotifyElementsCleared, which empties the tracking list; since this
            // runs on every add, a zero limit drops even the value just added.
            if (_maxCacheSize == 0)
            {
                if (_cache != null) _cache.Clear();
                return;
            }
            // Evicts only once the tracked count has reached the limit: with a limit of 8, a count
            // of 7 returns here, and a count of 8 evicts 6 entries before the new one is tracked.
            if (_cacheReferences.Count - _maxCacheSize < 0) return;

            // Three quarters of the limit, rounded up, are evicted, oldest access first: a limit
            // of 10 gives 7.5, so 8 entries; a limit of 1 gives 1.
            double free = Math.Ceiling(_maxCacheSize / 4.0 * 3);
            lock (_cacheReferencesLocker)
                entriesToBeCleaned = _cacheReferences.OrderBy(e => e.LastAccessTime).TakeWhile(e => free-- > 0).ToList();

            // Each Cache.Remove drops the value and notifies RemoveCacheEntry, which removes the
            // tracking entry.
            foreach (var entry in entriesToBeCleaned)
                _cache.Remove(entry.Key);
        }

        void ClearReferences()
        {
            lock (_cacheReferencesLocker)
                _cacheReferences.Clear();
        }

        public void UpdateCacheSize(long maxCacheSize)
        {
            // Negative limits become zero, and cleanup runs at once, so lowering the limit can
            // evict entries immediately.
            _maxCacheSize = Math.Max(maxCacheSize, 0);
            CleanUpCache();
        }
    }
}
