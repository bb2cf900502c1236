using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace VelnoLin.Tools.Extensions.Events
{
    /// <summary>
    /// Keeps the event subscriptions of one owner so they can be ended together (<see cref="UnsubscribeAllAsync"/>,
    /// <see cref="Dispose"/>). The subscriptions hold the handlers weakly, so they do not keep the owner alive.
    /// </summary>
    public class OwsWeakEventSubscriptionManager : IDisposable
    {
        /// <summary>
        /// Held weakly so the manager does not keep its owner alive; IsOwnerAlive reports whether
        /// it still is.
        /// </summary>
        private readonly WeakReference _owner;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public OwsWeakEventSubscriptionManager(object owner, IOwsEventAggregator eventAggregator)
        {
            _owner = new WeakReference(owner ?? throw new ArgumentNullException(nameof(owner)));
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
        }

        /// <summary>
        /// Whether the owner is still alive.
        /// </summary>
        public bool IsOwnerAlive => _owner.IsAlive;

        public IOwsSubscriptionToken Subscribe<TEvent, TPayload>(Action<TPayload> handler, OwsThreadOption threadOption = OwsThreadOption.PublisherThread)
            where TEvent : OwsCompositePresentationEvent<TPayload>, new()
        {
            return Subscribe<TEvent, TPayload>(handler, Guid.Empty, threadOption);
        }

        public IOwsSubscriptionToken Subscribe<TEvent, TPayload>(Action<TPayload> handler, Guid patientSelectionGuid, OwsThreadOption threadOption = OwsThreadOption.PublisherThread)
            where TEvent : OwsCompositePresentationEvent<TPayload>, new()
        {
            var compositeEvent = _eventAggregator.GetEvent<TEvent>();
            // Passes false for keepSubscriberReferenceAlive, so these subscriptions do not keep
            // their handlers alive.
            var token = compositeEvent.Subscribe(handler, threadOption, false, patientSelectionGuid);
            Add(compositeEvent, token);
            return token;
        }

        public Task<IOwsSubscriptionToken> SubscribeAsync<TEvent, TPayload>(Action<TPayload> handler, CancellationToken cancellationToken = default, OwsThreadOption threadOption = OwsThreadOption.PublisherThread)
            where TEvent : OwsCompositePresentationEvent<TPayload>, new()
        {
            return SubscribeAsync<TEvent, TPayload>(handler, Guid.Empty, cancellationToken, threadOption);
        }

        /// <summary>
        /// Subscribes to the publishes for one patient (and the ones for no patient).
        /// </summary>
        public async Task<IOwsSubscriptionToken> SubscribeAsync<TEvent, TPayload>(Action<TPayload> handler, Guid patientSelectionGuid, CancellationToken cancellationToken = default, OwsThreadOption threadOption = OwsThreadOption.PublisherThread)
            where TEvent : OwsCompositePresentationEvent<TPayload>, new()
        {
            var compositeEvent = _eventAggregator.GetEvent<TEvent>();
            var token = await compositeEvent.SubscribeAsync(handler, threadOption, false, patientSelectionGuid, cancellationToken).ConfigureAwait(false);
            // The token is recorded only after SubscribeAsync completes; if it throws, this
            // manager records nothing.
            Add(compositeEvent, token);
            return token;
        }

        /// <summary>
        /// Ends every subscription made through this manager.
        /// </summary>
        public async Task UnsubscribeAllAsync(CancellationToken cancellationToken = default)
        {
            // TakeAll empties the list first, so a later call or Dispose does not end these again.
            // Subscriptions added meanwhile wait for the next call.
            foreach (var subscription in TakeAll())
            {
                await subscription.UnsubscribeAsync(cancellationToken).ConfigureAwait(false);
            }
        }

        public void Dispose()
        {
            foreach (var subscription in TakeAll())
            {
                // The synchronous Unsubscribe is used, so counters are told without awaiting their
                // asynchronous handlers.
                subscription.Event.Unsubscribe(subscription.Token);
            }
        }

        private void Add(OwsEventBase compositeEvent, IOwsSubscriptionToken token)
        {
            lock (_subscriptions)
            {
                _subscriptions.Add(new Subscription(compositeEvent, token));
            }
        }

        private List<Subscription> TakeAll()
        {
            lock (_subscriptions)
            {
                // Copied and cleared under one lock so each subscription is taken exactly once.
                var all = new List<Subscription>(_subscriptions);
                _subscriptions.Clear();
                return all;
            }
        }

        private sealed class Subscription
        {
            public Subscription(OwsEventBase compositeEvent, IOwsSubscriptionToken token)
            {
                Event = compositeEvent;
                Token = token;
            }

            public OwsEventBase Event { get; }

            public IOwsSubscriptionToken Token { get; }

            public Task UnsubscribeAsync(CancellationToken cancellationToken)
            {
                return Event.UnsubscribeAsync(Token, cancellationToken);
            }
        }
    }
}
