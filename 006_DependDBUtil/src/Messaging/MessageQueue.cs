/*
 * Keeps one MessageChannel per message type, created on first use, and forwards publish and
 * subscribe calls to the channel for the type argument. The dictionary is guarded by locking on
 * itself. Unsubscribe by token and Destroy walk every channel, because those calls carry no type
 * to pick one.
 */
using System;
using System.Collections.Generic;

namespace DependDB.Util.Messaging
{
  public class MessageQueue : IMessageQueue
  {
    readonly IDictionary<Type, BaseMessageChannel> _channels = new Dictionary<Type, BaseMessageChannel>();

    MessageChannel<TMessageType> GetChannel<TMessageType>()
    {
      BaseMessageChannel channel;
      lock (_channels)
      {
        // Channels are keyed by the static type argument, so Publish<Base>(derived) reaches Base
        // subscribers, not those of the derived type.
        if (!_channels.TryGetValue(typeof(TMessageType), out channel))
        {
          var chl = new MessageChannel<TMessageType>();
          _channels[typeof(TMessageType)] = chl;
          return chl;
        }
      }
      // The cast holds because each entry is stored under typeof(T) as a MessageChannel<T>.
      return (MessageChannel<TMessageType>)channel;
    }

    public void Publish<T>(T message)
    {
      GetChannel<T>().Publish(message);
    }

    public SubscriptionToken GenerateSubscriptionToken()
    {
      return new SubscriptionToken();
    }

    SubscriptionToken IMessageQueue.Subscribe<T>(Action<T> action,
                                                 Predicate<T> filter,
                                                 ExecutingThreadOption executingThreadOption,
                                                 bool keepReferenceAlive)
    {
      return GetChannel<T>().Subscribe(action, filter, executingThreadOption, keepReferenceAlive);
    }

    public void Subscribe<T>(SubscriptionToken token,
                             Action<T> action,
                             Predicate<T> filter = null,
                             ExecutingThreadOption executingThreadOption = ExecutingThreadOption.PublisherThread,
                             bool keepReferenceAlive = false)
    {
      GetChannel<T>().Subscribe(token, action, filter, executingThreadOption, keepReferenceAlive);
    }

    public void Unsubscribe(SubscriptionToken token)
    {
      lock (_channels)
      {
        foreach (var channel in _channels.Values)
        {
          channel.Unsubscribe(token);
        }
      }
    }

    internal void Destroy()
    {
      lock (_channels)
      {
        foreach (var channel in _channels.Values)
        {
          channel.Destroy();
        }
        // After clearing, later calls create fresh, empty channels.
        _channels.Clear();
      }
    }
  }
}
