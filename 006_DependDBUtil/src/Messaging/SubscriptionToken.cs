using System.Threading;

namespace DependDB.Util.Messaging
{
    /// <summary>
    /// Models an unregister token.
    /// </summary>
    public class SubscriptionToken
    {
        readonly int _id;
        /// <summary>
        /// Ids start at 1 and each new token takes the next value, so two tokens are equal only if
        /// they hold the same id.
        /// </summary>
        static int s_nextId = 1;

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public SubscriptionToken()
        {
            // Taken atomically, so tokens made on two threads at once still get distinct ids.
            _id = Interlocked.Increment(ref s_nextId) - 1;
        }

        /// <summary>
        /// Indicates whether this object is equal to another.
        /// </summary>
        /// <param name="obj">Another object.</param>
        /// <returns>True if equal, false if not.</returns>
        public override bool Equals(object obj)
        {
            // Any non-token, including null, is unequal.
            if (!(obj is SubscriptionToken)) return false;
            var other = (SubscriptionToken)obj;
            return _id == other._id;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>A hash code.</returns>
        public override int GetHashCode()
        {
            return _id.GetHashCode();
        }
    }
}
