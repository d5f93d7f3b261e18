/*
 * Maps each key to a set of values: the first add for a key creates the set and later adds merge
 * into it, so a value repeated under one key is stored once.
 */
using System.Collections.Generic;

namespace DependDB.Util
{
    public class MultiDictionary<TKey, TValue> : Dictionary<TKey, HashSet<TValue>>
    {
        public MultiDictionary()
        {
        }
        public MultiDictionary(IEqualityComparer<TKey> comparer)
            : base(comparer)
        {
        }

        public void Add(TKey key, TValue value)
        {
            if (ContainsKey(key))
                this[key].Add(value);
            else
                base.Add(key, new HashSet<TValue>() { value });
        }

        public void Add(TKey key, IEnumerable<TValue> values)
        {
            if (ContainsKey(key))
                this[key].AddRange(values);
            else
                base.Add(key, new HashSet<TValue>(values));
        }
    }
}
