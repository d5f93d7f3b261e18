/*
 * Tests the caching and messaging utilities. SimpleCaching with Cache is checked for eviction,
 * clearing, and use from several threads at once. MessageQueue and MessageChannel are checked for
 * type and filter routing, for unsubscription racing with the creation of new channels, for
 * dropping subscriptions whose subscriber was collected, and for delivery on a WPF Dispatcher
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using DependDB.Util.Caching;
using DependDB.Util.Messaging;
using Xunit;

namespace DependDB.Tests.Util
{
    public class CachingAndMessagingTests
    {
        [Fact]
        public void SimpleCaching_EvictsLeastRecentlyAccessedWhenFull_AndSizeZeroClears()
        {
            var strategy = new SimpleCaching<string>(4);
            var cache = new Cache<string>(strategy);
            foreach (var key in new[] { "k1", "k2", "k3", "k4" })
            {
                cache.Add(key, key.ToUpper());
                // The pauses keep the entries' access times apart, so the eviction order k1 < k2 <
                // k3 < k4 does not depend on the timer resolution.
                Thread.Sleep(15);
            }
            object value;
            // Reading k1 makes it the most recently accessed entry, so it survives at 113 while
            // k2, k3 and k4 are the three entries evicted.
            Assert.True(cache.TryGetValue("k1", out value));
            Assert.Equal("K1", value);

            // Full (4 of 4): adding evicts ceil(3/4 * 4) = 3 entries, the least recently accessed.
            cache.Add("k5", "K5");
            Assert.Equal(new[] { "k1", "k5" }, cache.Keys.OrderBy(k => k));
            Assert.False(cache.TryGetValue("k2", out value));

            // The strategy resizes the cache that was built on it, and a size of 0 must leave no
            // keys at all.
            strategy.UpdateCacheSize(0);
            Assert.Empty(cache.Keys);
            Assert.Throws<InvalidOperationException>(() => new Cache<string>(strategy));
        }

        [Fact]
        public void Cache_CanBeUsedFromSeveralThreadsAtOnce()
        {
            var strategy = new SimpleCaching<int>(8);
            var cache = new Cache<int>(strategy);
            // Four workers share ten keys (0 to 9) in a cache of capacity 8, so adds keep forcing
            // evictions while other workers read and remove. The test passes if no exception
            // escapes and Keys never holds more than ten distinct keys.
            Parallel.For(0, 4, worker =>
            {
                object value;
                for (int i = 0; i < 20000; i++)
                {
                    cache.Add(i % 10, i);
                    cache.TryGetValue(i * 7 % 10, out value);
                    Assert.InRange(cache.Keys.Distinct().Count(), 0, 10);
                    // Worker w removes on the iterations where i % 5 == w, e.g. worker 1 at i = 1,
                    // 6, 11. With workers 0 to 3, no worker removes when i % 5 is 4.
                    if (i % 5 == worker)
                        cache.Remove(i % 10);
                    // Worker 0 resizes to the same capacity on every iteration, so the resizes
                    // overlap with the other workers' adds and removes.
                    if (worker == 0)
                        strategy.UpdateCacheSize(8);
                }
            });
        }

        [Fact]
        public void MessageQueue_CanUnsubscribeWhileChannelsOfNewTypesAreAdded()
        {
            var queue = new MessageQueue();
            var token = queue.GenerateSubscriptionToken();
            var stop = new CancellationTokenSource();
            Exception failure = null;
            // The token was only generated and never subscribed, and it is unsubscribed about once
            // a millisecond. An exception on this thread would not fail the test, so it is stored
            // and checked at 172.
            var unsubscriber = new Thread(() =>
            {
                try
                {
                    for (; !stop.IsCancellationRequested; Thread.Sleep(1))
                        queue.Unsubscribe(token);
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            unsubscriber.Start();
            try
            {
                // Publish is closed over each public reference type of the core library in turn,
                // so each call brings a new message type while the unsubscriber runs. Open generic
                // types are left out because a method closed over them cannot be invoked.
                foreach (var type in typeof(object).Assembly.GetExportedTypes().Where(t => !t.IsValueType && !t.ContainsGenericParameters))
                    typeof(MessageQueue).GetMethod("Publish").MakeGenericMethod(type).Invoke(queue, new object[] { null });
            }
            finally
            {
                // Cancelling in finally lets the thread end even when a Publish throws, and the
                // Join then makes its write to failure visible before it is read.
                stop.Cancel();
            }
            unsubscriber.Join();
            Assert.Null(failure);
        }

        [Fact]
        public void MessageQueue_DeliversFilteredMessagesByType_UntilUnsubscribed()
        {
            IMessageQueue queue = new MessageQueue();
            var received = new List<string>();
            var ints = new List<int>();
            // The filter passes only strings that start with "a". "xyz" is filtered out, and
            // "after" would pass the filter, so its absence shows that the unsubscription took
            // effect.
            var token = queue.Subscribe<string>(received.Add, s => s.StartsWith("a"), keepReferenceAlive: true);
            // The int subscription has its own token and stays subscribed, so 7 reaches only the
            // int list.
            queue.Subscribe<int>(queue.GenerateSubscriptionToken(), ints.Add, keepReferenceAlive: true);

            queue.Publish("abc");
            queue.Publish("xyz");
            queue.Publish(7);
            queue.Unsubscribe(token);
            queue.Publish("after");

            Assert.Equal(new[] { "abc" }, received);
            Assert.Equal(new[] { 7 }, ints);
        }

        class CountingChannel<T> : MessageChannel<T>
        {
            /// <summary>
            /// The count is read while SubscriptionLocker is held.
            /// </summary>
            public int Count { get { lock (SubscriptionLocker) return Subscriptions.Count; } }
        }

        class Subscriber
        {
            /// <summary>
            /// The counter is static, so it counts calls from both Subscriber instances together.
            /// </summary>
            public static int Calls;
            public void Handle(string s) { Calls++; }
        }

        /// <summary>
        /// NoInlining keeps the Subscriber created at 208 local to this frame; once the method
        /// returns, only the channel's subscription refers to it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SubscribeWeakly(MessageChannel<string> channel, Subscriber keptAlive)
        {
            // This subscription is made without keepReferenceAlive, and the test expects it to be
            // dropped once its Subscriber has been collected.
            channel.Subscribe(new Subscriber().Handle);
            channel.Subscribe(keptAlive.Handle);
        }

        [Fact]
        public void MessageChannel_DropsSubscriptionWhoseSubscriberWasCollected()
        {
            var channel = new CountingChannel<string>();
            var keptAlive = new Subscriber();
            // Subscribed from another thread so that no stack slot of this one keeps the subscriber alive.
            var thread = new Thread(() => SubscribeWeakly(channel, keptAlive));
            thread.Start();
            thread.Join();
            Assert.True(channel.Contains(keptAlive.Handle));

            // Collect, wait for finalizers, then collect again, so that objects freed by
            // finalization are also gone.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            // The counter is reset right before publishing, so a count of 1 means only the handler
            // of keptAlive ran.
            Subscriber.Calls = 0;
            channel.Publish("m");

            Assert.Equal(1, Subscriber.Calls);
            // A count of 1 shows that the dead subscription was removed from the list, not just
            // skipped.
            Assert.Equal(1, channel.Count);
            channel.Unsubscribe(keptAlive.Handle);
            Assert.False(channel.Contains(keptAlive.Handle));
            // keptAlive stays reachable up to here, so it cannot be collected by the calls at 223.
            GC.KeepAlive(keptAlive);
        }

        [Fact]
        public void UIThreadSubscription_RunsOnTheDispatcherOfTheSubscribingThread()
        {
            var channel = new MessageChannel<string>();
            var subscribed = new ManualResetEvent(false);
            var delivered = new ManualResetEvent(false);
            Dispatcher dispatcher = null;
            int dispatcherThreadId = 0, actionThreadId = -1;
            // The thread takes its own Dispatcher and records its id, subscribes with the UIThread
            // option, signals, and then runs the dispatcher loop that executes the delivered
            // action. It is a background thread, so a loop that never ends does not keep the
            // process alive.
            var uiThread = new Thread(() =>
            {
                dispatcher = Dispatcher.CurrentDispatcher;
                dispatcherThreadId = Thread.CurrentThread.ManagedThreadId;
                channel.Subscribe(s => { actionThreadId = Thread.CurrentThread.ManagedThreadId; delivered.Set(); },
                                  executingThreadOption: ExecutingThreadOption.UIThread, keepReferenceAlive: true);
                subscribed.Set();
                Dispatcher.Run();
            }) { IsBackground = true };
            uiThread.Start();
            // Waiting here makes sure the subscription exists before the publish at 256.
            Assert.True(subscribed.WaitOne(5000));

            channel.Publish("to the UI");

            Assert.True(delivered.WaitOne(5000));
            Assert.Equal(dispatcherThreadId, actionThreadId);
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, actionThreadId);
            // Mono's InvokeShutdown only sets a flag that the dispatcher reads after an operation, so it is queued as one.
            dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(dispatcher.InvokeShutdown));
            Assert.True(uiThread.Join(5000));
        }
    }
}
