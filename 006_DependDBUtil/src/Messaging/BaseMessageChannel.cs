using System;
using System.Collections.Generic;
using System.Linq;
using log4net;

namespace DependDB.Util.Messaging
{
    /// <summary>
    /// Base class for message channel implementations.
    /// 
    /// All subscribers are handled equally (i.e. this implementation does not give priority to 
    /// certain subscribers over other subscribers).
    /// </summary>
    public abstract class BaseMessageChannel
    {
        /// <summary>
        /// Guards every read and change of Subscriptions, since publishing can run on another
        /// thread.
        /// </summary>
        protected readonly object SubscriptionLocker = new object();
        protected readonly IList<IMessageSubscription> Subscriptions = new List<IMessageSubscription>();

        protected void InternalSubscribe(IMessageSubscription subscription)
        {
            ArgumentUtility.CheckNotNull("subscription", subscription);

            lock (SubscriptionLocker)
            {
                Subscriptions.Add(subscription);
            }
        }

        /// <summary>
        /// Publishes the specified payload to all subscribed strategies inside this channel.
        /// </summary>
        protected void InternalPublish(object payload)
        {
            // Handlers run outside the lock on a snapshot, so a handler can subscribe or
            // unsubscribe without a deadlock.
            foreach (Action<object> strategyAction in PruneAndReturnStrategies())
            {
                strategyAction(payload);
            }
        }

        /// <summary>
        /// Removes all subscriptions with the given token from this channel.
        /// </summary>
        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (SubscriptionLocker)
            {
                // Matches are copied to a list first, because removing items while enumerating the
                // query would throw.
                List<IMessageSubscription> subscriptions = Subscriptions.Where(sub => sub.Token == token).ToList();
                foreach (var subscription in subscriptions)
                {
                    Subscriptions.Remove(subscription);
                }
            }
        }

        /// <summary>
        /// Under the lock, drops subscriptions whose ExecutionStrategy is null and returns the
        /// rest.
        /// </summary>
        private IEnumerable<Action<object>> PruneAndReturnStrategies()
        {
            IList<Action<object>> returnList = new List<Action<object>>();

            lock (SubscriptionLocker)
            {
                // Walks backwards so RemoveAt does not shift the indexes still to be visited; the
                // result is therefore in reverse order of subscription.
                for (int i = Subscriptions.Count - 1; i >= 0; i--)
                {
                    var execution = Subscriptions[i].ExecutionStrategy;

                    if (execution == null)
                    {
                        Subscriptions.RemoveAt(i);
                    }
                    else
                    {
                        returnList.Add(execution);
                    }
                }
            }

            return returnList;
        }

        /// <summary>
        /// Destroys ALL subscriptions for this message channel. 
        /// </summary>
        internal void Destroy()
        {
            lock (SubscriptionLocker)
            {
                Subscriptions.Clear();
            }
        }
    }
}
