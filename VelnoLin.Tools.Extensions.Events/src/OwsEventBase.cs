using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace VelnoLin.Tools.Extensions.Events
{
    /// <summary>
    /// Base of all events: keeps the subscriptions and delivers a publish to the live ones.
    /// </summary>
    public abstract class OwsEventBase
    {
        private readonly List<IOwsEventSubscription> _subscriptions = new List<IOwsEventSubscription>();

        /// <summary>
        /// The UI synchronization context used for <see cref="OwsThreadOption.UIThread"/>; set by the event aggregator.
        /// </summary>
        public SynchronizationContext SynchronizationContext { get; set; }

        protected ICollection<IOwsEventSubscription> Subscriptions => _subscriptions;

        /// <summary>
        /// Adds a subscription and returns its token.
        /// </summary>
        protected virtual IOwsSubscriptionToken InternalSubscribe(IOwsEventSubscription eventSubscription)
        {
            if (eventSubscription == null)
            {
                throw new ArgumentNullException(nameof(eventSubscription));
            }

            eventSubscription.SubscriptionToken = new OwsSubscriptionToken(Unsubscribe);
            lock (_subscriptions)
            {
                _subscriptions.Add(eventSubscription);
            }

            OnSubscriptionAdded(eventSubscription);
            return eventSubscription.SubscriptionToken;
        }

        /// <summary>
        /// Delivers <paramref name="arguments"/> to every subscription whose strategy accepts them. Subscriptions whose
        /// subscriber is gone are removed first.
        /// </summary>
        protected virtual void InternalPublish(params object[] arguments)
        {
            foreach (var executionStrategy in PruneAndReturnStrategies())
            {
                executionStrategy(arguments);
            }
        }

        /// <summary>
        /// Ends the subscription of <paramref name="token"/>; an unknown token is ignored.
        /// </summary>
        public virtual void Unsubscribe(IOwsSubscriptionToken token)
        {
            IOwsEventSubscription removed;
            lock (_subscriptions)
            {
                removed = _subscriptions.FirstOrDefault(s => s.SubscriptionToken.Equals(token));
                if (removed != null)
                {
                    _subscriptions.Remove(removed);
                }
            }

            if (removed != null)
            {
                OnSubscriptionRemoved(removed);
            }
        }

        /// <summary>
        /// Ends the subscription of <paramref name="token"/> and waits for whatever follows a removal (subscription counters).
        /// </summary>
        public virtual Task UnsubscribeAsync(IOwsSubscriptionToken token, CancellationToken cancellationToken = default)
        {
            Unsubscribe(token);
            return Task.CompletedTask;
        }

        public virtual bool Contains(IOwsSubscriptionToken token)
        {
            lock (_subscriptions)
            {
                return _subscriptions.Any(s => s.SubscriptionToken.Equals(token));
            }
        }

        /// <summary>
        /// Called after a subscription was added.
        /// </summary>
        protected virtual void OnSubscriptionAdded(IOwsEventSubscription subscription)
        {
        }

        /// <summary>
        /// Called after a subscription was removed (unsubscribed or its subscriber collected).
        /// </summary>
        protected virtual void OnSubscriptionRemoved(IOwsEventSubscription subscription)
        {
        }

        private List<Action<object[]>> PruneAndReturnStrategies()
        {
            var strategies = new List<Action<object[]>>();
            var dead = new List<IOwsEventSubscription>();
            lock (_subscriptions)
            {
                foreach (var subscription in _subscriptions)
                {
                    var strategy = subscription.GetExecutionStrategy();
                    if (strategy == null)
                    {
                        dead.Add(subscription);
                    }
                    else
                    {
                        strategies.Add(strategy);
                    }
                }

                foreach (var subscription in dead)
                {
                    _subscriptions.Remove(subscription);
                }
            }

            foreach (var subscription in dead)
            {
                OnSubscriptionRemoved(subscription);
            }

            return strategies;
        }
    }

    /// <summary>
    /// One subscription of an event.
    /// </summary>
    public interface IOwsEventSubscription
    {
        IOwsSubscriptionToken SubscriptionToken { get; set; }

        /// <summary>
        /// The action that delivers a publish, or null if the subscriber is gone.
        /// </summary>
        Action<object[]> GetExecutionStrategy();
    }
}
