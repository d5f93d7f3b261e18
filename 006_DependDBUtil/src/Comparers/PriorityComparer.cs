using System.Collections.Generic;

namespace DependDB.Util.Comparers
{
    /// <summary>
    /// Compares two items based upon a value they are associated with
    /// </summary>
    /// <typeparam name="TTarget">The type of the item being compared</typeparam>
    /// <typeparam name="TPriority">The type of the value being used to infuence priority</typeparam>
    public class PriorityComparer<TTarget, TPriority> : IComparer<TTarget>
        where TPriority : System.IComparable
    {
        readonly IDictionary<TTarget, TPriority> _priorities;

        /// <summary>
        /// Constructs an instance of the priority comparer
        /// </summary>
        /// <param name="priorities">The priorities for each item in <see cref="TTarget"/></param>
        public PriorityComparer(IDictionary<TTarget, TPriority> priorities)
        {
            _priorities = priorities;
        }

        /// <summary>
        /// Compares the priorities of the two instances
        /// </summary>
        public int Compare(TTarget x, TTarget y)
        {
            // Items without a priority sort after those with one.
            var xHasPriority = _priorities.ContainsKey(x);
            var yHasPriority = _priorities.ContainsKey(y);

            // Return 0 if both do not exist in the collection
            if (!xHasPriority && !yHasPriority) return 0;

            // Return 1 if x does not exist and y does
            if (!xHasPriority) return 1;

            // Return -1 if x does exist and y does not
            if (!yHasPriority) return -1;

            // y is compared to x, so higher priorities sort first.
            return _priorities[y].CompareTo(_priorities[x]);
        }
    }
}
