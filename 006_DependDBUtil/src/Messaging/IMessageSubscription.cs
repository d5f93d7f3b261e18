/*
 * A subscription's token paired with the action that handles a message.
 */
using System;

namespace DependDB.Util.Messaging {
    public interface IMessageSubscription {
        SubscriptionToken Token { get; }
        Action<Object> ExecutionStrategy { get; }
    }
}
