/*
 * Subscriber side of a channel for one payload type: subscribe with a filter and thread option,
 * unsubscribe by delegate or token, and test membership.
 */
using System;

namespace DependDB.Util.Messaging {
	public interface IReadOnlyMessageChannel<out TPayload> {
		SubscriptionToken Subscribe(
			Action<TPayload> action, Predicate<TPayload> filter = null,
			ExecutingThreadOption executingThreadOption = ExecutingThreadOption.PublisherThread, bool keepReferenceAlive = false);

		void Unsubscribe(Action<TPayload> subscriber);
		void Unsubscribe(SubscriptionToken token);

		bool Contains(Action<TPayload> subscriber);
	}
}
