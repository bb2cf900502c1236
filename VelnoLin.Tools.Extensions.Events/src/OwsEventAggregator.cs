using System;
using System.Collections.Generic;
using System.Threading;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace VelnoLin.Tools.Extensions.Events
{
    /// <summary>
    /// Keeps one instance per event type. The synchronization context current when the aggregator is
    /// created is the "UI thread" of <see cref="OwsThreadOption.UIThread"/> subscriptions, so create it on the UI thread.
    /// </summary>
    public class OwsEventAggregator : IOwsEventAggregator
    {
        private readonly Dictionary<Type, OwsEventBase> _events = new Dictionary<Type, OwsEventBase>();
        private readonly SynchronizationContext _synchronizationContext;

        public OwsEventAggregator()
            : this(SynchronizationContext.Current)
        {
        }

        /// <summary>
        /// Uses <paramref name="uiSynchronizationContext"/> as the UI thread. Not public, so a container always builds
        /// the aggregator through the parameterless constructor.
        /// </summary>
        protected OwsEventAggregator(SynchronizationContext uiSynchronizationContext)
        {
            _synchronizationContext = uiSynchronizationContext;
        }

        public TEventType GetEvent<TEventType>() where TEventType : OwsEventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                {
                    var newEvent = new TEventType { SynchronizationContext = _synchronizationContext };
                    _events[typeof(TEventType)] = newEvent;
                    return newEvent;
                }

                return (TEventType)existing;
            }
        }
    }
}
