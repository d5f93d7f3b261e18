/*
 * Publishes messages to subscribers chosen by message type and an optional filter, on the
 * publisher's thread or the UI thread. Tokens identify subscriptions. GenerateSubscriptionToken
 * gives a token ahead of time for the overload that subscribes under a given token.
 */
using System;

namespace DependDB.Util.Messaging {
	public enum ExecutingThreadOption {
		PublisherThread,
		UIThread
	}

	public interface IMessageQueue {
        void Publish<T>(T message);
		SubscriptionToken GenerateSubscriptionToken();
		SubscriptionToken Subscribe<T>(Action<T> action, Predicate<T> filter = null, ExecutingThreadOption executingThreadOption = ExecutingThreadOption.PublisherThread, bool keepReferenceAlive = false);
        void Subscribe<T>(SubscriptionToken token, Action<T> action, Predicate<T> filter = null, ExecutingThreadOption executingThreadOption = ExecutingThreadOption.PublisherThread, bool keepReferenceAlive = false);
        void Unsubscribe(SubscriptionToken token);
	}
}
