/*
 * Turns a subscriber's action and filter into a callback the channel can run with an untyped
 * payload. The base class calls the action on the publishing thread, while the dispatcher subtype
 * queues it to a Dispatcher.
 */
using System;
using System.Windows.Threading;

namespace DependDB.Util.Messaging
{
  /// <summary>
  /// Wraps a subscriber's action and filter in DelegateReference objects. Action and Filter are
  /// read through them on every access; once either comes back null, ExecutionStrategy is null and
  /// the channel drops the subscription.
  /// </summary>
  public class MessageSubscription<TPayload> : IMessageSubscription
  {
    public SubscriptionToken Token { get; private set; }

    public Action<TPayload> Action
    {
      get { return (Action<TPayload>)(_actionReference.Target); }
    }

    public Predicate<TPayload> Filter
    {
      get { return (Predicate<TPayload>)(_filterReference.Target); }
    }

    private readonly DelegateReference _actionReference;
    private readonly DelegateReference _filterReference;

    public MessageSubscription(SubscriptionToken token, DelegateReference actionReference, DelegateReference filterReference)
    {
      Token = token;
      ArgumentUtility.CheckNotNull("actionReference", actionReference);
      ArgumentUtility.CheckNotNull("filterReference", filterReference);

      _actionReference = actionReference;
      _filterReference = filterReference;
    }

    public virtual Action<object> ExecutionStrategy
    {
      get
      {
        if (Action == null || Filter == null)
          return null;
        // The lambda re-reads Filter and Action at call time because a weakly held delegate may be
        // collected after the strategy was built. A null payload becomes default(TPayload), so
        // value types get their zero value.
        return (arguments) =>
               {
                 TPayload argument = default(TPayload);
                 if (arguments != null)
                   argument = (TPayload)arguments;

                 if (Filter != null && Filter(argument) && Action != null)
                   InvokeAction(Action, argument);
               };
      }
    }

    protected virtual void InvokeAction(Action<TPayload> action, TPayload payload)
    {
      action(payload);
    }
  }

  public class DispatcherMessageSubscription<TPayload> : MessageSubscription<TPayload>
  {
    /// <summary>
    /// Captured when the subscription is constructed, so this is the dispatcher of the thread that
    /// called Subscribe.
    /// </summary>
    private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

    public DispatcherMessageSubscription(SubscriptionToken token, DelegateReference actionReference, DelegateReference filterReference)
      : base(token, actionReference, filterReference)
    {
    }

    protected override void InvokeAction(Action<TPayload> action, TPayload payload)
    {
      // Queues the call and returns at once. The filter has already run on the publisher's thread,
      // and the action runs later on the dispatcher's thread.
      _dispatcher.BeginInvoke(DispatcherPriority.Normal, action, payload);
    }
  }
}
