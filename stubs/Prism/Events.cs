// Stand-in for Prism's event aggregator (Prism.Core package), which NuGet does not serve here.
using System;
using System.Collections.Generic;
using System.Reflection;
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

    /// <summary>
    /// Holds one instance of each event type. UIThread subscribers are called through the
    /// SynchronizationContext current when the aggregator was created (else on the publishing thread).
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext _uiContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out EventBase found))
                {
                    found = new TEventType { UIContext = _uiContext };
                    _events.Add(typeof(TEventType), found);
                }
                return (TEventType)found;
            }
        }
    }

    /// <summary>Returned by Subscribe; disposing it ends the subscription.</summary>
    public sealed class SubscriptionToken : IDisposable
    {
        private Action<SubscriptionToken> _unsubscribe;

        internal SubscriptionToken(Action<SubscriptionToken> unsubscribe)
        {
            _unsubscribe = unsubscribe;
        }

        public void Dispose()
        {
            _unsubscribe?.Invoke(this);
            _unsubscribe = null;
        }
    }

    public abstract class EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        internal SynchronizationContext UIContext { get; set; }

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.Token == token);
            }
        }

        internal SubscriptionToken Add(Delegate action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Delegate filter)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            var subscription = new Subscription(action, keepSubscriberReferenceAlive)
            {
                Token = new SubscriptionToken(Unsubscribe),
                ThreadOption = threadOption,
                Filter = filter
            };
            lock (_subscriptions)
            {
                _subscriptions.Add(subscription);
            }
            return subscription.Token;
        }

        internal void Remove(Delegate action)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => Equals(s.GetAction(), action));
            }
        }

        /// <summary>Calls each live subscriber whose filter passes, on the thread its ThreadOption asks for.</summary>
        internal void Send(Action<Delegate> invoke, Func<Delegate, bool> filterPasses)
        {
            var live = new List<Tuple<Delegate, Subscription>>();
            lock (_subscriptions)
            {
                for (int i = 0; i < _subscriptions.Count;)
                {
                    Delegate action = _subscriptions[i].GetAction();
                    if (action == null)
                        _subscriptions.RemoveAt(i);
                    else
                        live.Add(Tuple.Create(action, _subscriptions[i++]));
                }
            }
            SynchronizationContext context = UIContext;
            foreach (var entry in live)
            {
                Delegate action = entry.Item1;
                if (entry.Item2.Filter != null && !filterPasses(entry.Item2.Filter))
                    continue;
                if (entry.Item2.ThreadOption == ThreadOption.UIThread && context != null && context != SynchronizationContext.Current)
                    context.Post(_ => invoke(action), null);
                else
                    invoke(action);
            }
        }

        /// <summary>One subscriber; unless kept alive, only a weak reference to the delegate's target is held.</summary>
        private sealed class Subscription
        {
            private readonly Delegate _action;
            private readonly WeakReference _target;
            private readonly MethodInfo _method;
            private readonly Type _delegateType;

            public Subscription(Delegate action, bool keepSubscriberReferenceAlive)
            {
                if (keepSubscriberReferenceAlive || action.Target == null)
                {
                    _action = action;
                    return;
                }
                _target = new WeakReference(action.Target);
                _method = action.Method;
                _delegateType = action.GetType();
            }

            public SubscriptionToken Token { get; set; }
            public ThreadOption ThreadOption { get; set; }
            public Delegate Filter { get; set; }

            public Delegate GetAction()
            {
                if (_action != null) return _action;
                object target = _target.Target;
                return target == null ? null : _method.CreateDelegate(_delegateType, target);
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false)
        {
            return Add(action, threadOption, keepSubscriberReferenceAlive, null);
        }

        public void Unsubscribe(Action action)
        {
            Remove(action);
        }

        public void Publish()
        {
            Send(action => ((Action)action)(), filter => true);
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
        {
            return Add(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive, null);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread,
            bool keepSubscriberReferenceAlive = false, Predicate<TPayload> filter = null)
        {
            return Add(action, threadOption, keepSubscriberReferenceAlive, filter);
        }

        public void Unsubscribe(Action<TPayload> action)
        {
            Remove(action);
        }

        public void Publish(TPayload payload)
        {
            Send(action => ((Action<TPayload>)action)(payload), filter => ((Predicate<TPayload>)filter)(payload));
        }
    }
}
