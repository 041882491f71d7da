// Stand-in for Prism.Core's event aggregator (Prism is not served by the package feed here):
// payload-free pub/sub events; UIThread subscribers are called through the
// SynchronizationContext captured when the aggregator was created, or on the publisher's
// thread when there was none.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Prism.Events
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType { SynchronizationContext = _context };
                    _events.Add(typeof(TEventType), existing);
                }
                return (TEventType)existing;
            }
        }
    }

    public abstract class EventBase
    {
        public SynchronizationContext SynchronizationContext { get; set; }
    }

    public class PubSubEvent : EventBase
    {
        private readonly List<(Action Action, ThreadOption Option)> _subscribers = new List<(Action, ThreadOption)>();

        public void Subscribe(Action action, ThreadOption threadOption)
        {
            // Held strongly with no token returned, unlike Prism, which by default keeps
            // subscribers weakly and returns a token.
            lock (_subscribers) _subscribers.Add((action, threadOption));
        }

        public void Unsubscribe(Action action)
        {
            lock (_subscribers) _subscribers.RemoveAll(s => s.Action == action);
        }

        public void Publish()
        {
            (Action Action, ThreadOption Option)[] subscribers;
            lock (_subscribers) subscribers = _subscribers.ToArray();
            foreach (var subscriber in subscribers)
            {
                // Prism throws on adding a UIThread subscriber when no context was captured; this
                // stub instead calls it directly.
                if (subscriber.Option == ThreadOption.UIThread && SynchronizationContext != null)
                {
                    SynchronizationContext.Post(_ => subscriber.Action(), null);
                }
                else
                {
                    subscriber.Action();
                }
            }
        }
    }
}
