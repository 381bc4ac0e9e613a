/*
 * Holds the event's subscribers in a list guarded by a lock on the list itself. Each subscription
 * keeps the SynchronizationContext current at Subscribe time, which UIThread delivery later posts
 * to. Publish copies the list under the lock and calls handlers outside it, so a handler may
 * subscribe or unsubscribe while being called without deadlocking or disturbing the loop.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace ValroRio.Event
{
    /// <summary>
    /// An event with a payload of type T: subscribers are called on Publish, on the thread their ThreadOption names.
    /// </summary>
    public class CompositePresentationEvent<T> : EventBase
    {
        private class Subscription
        {
            public Action<T> Action;
            public ThreadOption Option;
            public SynchronizationContext Context;
        }

        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public void Subscribe(Action<T> action)
        {
            Subscribe(action, ThreadOption.PublisherThread);
        }

        public void Subscribe(Action<T> action, ThreadOption threadOption)
        {
            if (action == null)
                throw new ArgumentNullException("action");
            // The same action may be added more than once, and each copy is called on Publish.
            lock (_subscriptions)
                _subscriptions.Add(new Subscription { Action = action, Option = threadOption, Context = SynchronizationContext.Current });
        }

        public void Unsubscribe(Action<T> action)
        {
            lock (_subscriptions)
            {
                // Only the first matching subscription is removed, so an action subscribed twice
                // needs two Unsubscribe calls; delegate equality compares target and method.
                int index = _subscriptions.FindIndex(s => s.Action.Equals(action));
                if (index >= 0)
                    _subscriptions.RemoveAt(index);
            }
        }

        public bool Contains(Action<T> action)
        {
            lock (_subscriptions)
                return _subscriptions.Exists(s => s.Action.Equals(action));
        }

        public void Publish(T payload)
        {
            Subscription[] subscriptions;
            lock (_subscriptions)
                subscriptions = _subscriptions.ToArray();
            foreach (var subscription in subscriptions)
            {
                Action<T> action = subscription.Action;
                switch (subscription.Option)
                {
                    // A UIThread subscription made where no context was current falls through to
                    // the default branch and runs synchronously.
                    case ThreadOption.UIThread when subscription.Context != null:
                        // Post returns at once; the handler runs later on that context.
                        subscription.Context.Post(state => action(payload), null);
                        break;
                    case ThreadOption.BackgroundThread:
                        ThreadPool.QueueUserWorkItem(state => action(payload));
                        break;
                    default:
                        action(payload);
                        break;
                }
            }
        }
    }
}
