/*
 * Routes payloads of one type to subscribers held through DelegateReference wrappers, which the
 * base channel stores and invokes. Subscribe wraps the action and filter, picks a plain or
 * dispatcher-bound subscription from the thread option, and hands it to InternalSubscribe. Publish
 * forwards to InternalPublish. Unsubscribe and Contains search the shared Subscriptions list under
 * SubscriptionLocker and match on the action delegate.
 */
using System;
using System.Linq;

namespace DependDB.Util.Messaging
{
  public class MessageChannel<TPayload> : BaseMessageChannel, IReadOnlyMessageChannel<TPayload>
  {
    public SubscriptionToken Subscribe(Action<TPayload> action,
                                       Predicate<TPayload> filter = null,
                                       ExecutingThreadOption executingThreadOption = ExecutingThreadOption.PublisherThread,
                                       bool keepReferenceAlive = false)
    {
      SubscriptionToken token = new SubscriptionToken();
      Subscribe(token, action, filter, executingThreadOption, keepReferenceAlive);

      return token;
    }

    public void Subscribe(SubscriptionToken token,
                          Action<TPayload> action,
                          Predicate<TPayload> filter = null,
                          ExecutingThreadOption executingThreadOption = ExecutingThreadOption.PublisherThread,
                          bool keepReferenceAlive = false)
    {
      var actionReference = new DelegateReference(action, keepReferenceAlive);
      // A missing filter becomes an always-true predicate, so Filter is not null merely because
      // none was given; a null Filter would make ExecutionStrategy null.
      var filterReference = filter != null
                              ? new DelegateReference(filter, keepReferenceAlive)
                              : new DelegateReference(new Predicate<TPayload>(p => true), keepReferenceAlive);

      MessageSubscription<TPayload> subscription;

      switch (executingThreadOption)
      {
        case ExecutingThreadOption.PublisherThread:
          subscription = new MessageSubscription<TPayload>(token, actionReference, filterReference);
          break;
        case ExecutingThreadOption.UIThread:
          subscription = new DispatcherMessageSubscription<TPayload>(token, actionReference, filterReference);
          break;
        default:
          // Any value other than the two handled options is rejected before anything is
          // registered.
          throw new ArgumentOutOfRangeException("executingThreadOption");
      }

      InternalSubscribe(subscription);
    }

    public void Publish(TPayload payload)
    {
      InternalPublish(payload);
    }

    public void Unsubscribe(Action<TPayload> subscriber)
    {
      IMessageSubscription subscription;
      lock (SubscriptionLocker)
      {
        // Matching goes through the Action getter, which reads the DelegateReference target. Only
        // the first match is removed, so a delegate subscribed twice needs two calls.
        subscription = Subscriptions.Cast<MessageSubscription<TPayload>>().FirstOrDefault(sub => sub.Action == subscriber);
        if (subscription != null)
          Subscriptions.Remove(subscription);
      }
    }

    public bool Contains(Action<TPayload> subscriber)
    {
      IMessageSubscription subscription;
      lock (SubscriptionLocker)
      {
        subscription = Subscriptions.Cast<MessageSubscription<TPayload>>().FirstOrDefault(sub => sub.Action == subscriber);
      }

      return subscription != null;
    }
  }
}
