/*
 * Keeps one event object per concrete type, created on first request under a lock, so concurrent
 * first requests for one type get the same instance.
 */
using System;
using System.Collections.Generic;

namespace ValroRio.Event
{
    /// <summary>
    /// Creates each event type on its first request and returns that instance afterwards.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                EventBase existing;
                if (!_events.TryGetValue(typeof(TEventType), out existing))
                {
                    existing = new TEventType();
                    _events.Add(typeof(TEventType), existing);
                }
                // The cast can't fail, because each entry was stored under its own type.
                return (TEventType)existing;
            }
        }
    }
}
