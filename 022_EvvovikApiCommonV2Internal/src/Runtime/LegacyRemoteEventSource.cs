/*
 * Relays remote-control window messages from the event aggregator to any number of registered
 * callbacks. The constructor subscribes once, with delivery on a background thread. Each
 * RegisterForChange call creates an EventRegistration that adds itself to the shared list under a
 * lock on the source, and disposing it removes it again. For each incoming message the list is
 * copied under that same lock, and each copied registration turns the message into the API's
 * RemoteControlWindowMessage before passing it to its callback.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Api.Common.V2.RemoteControl;
using RemoteControlWindowEvent = Evvovik.Business.DirectDentalHost.Contracts.XGEvents.RemoteControlWindowEvent;

namespace Evvovik.Api.Common.V2.Internal.Runtime
{
    internal class LegacyRemoteEventSource : ILegacyRemoteEventSource
    {
        private readonly List<EventRegistration> _eventRegistrations;

        public LegacyRemoteEventSource(IOwsEventAggregator eventAggregator)
        {
            _eventRegistrations = new List<EventRegistration>();

            eventAggregator.GetEvent<RemoteControlWindowEvent>()
                           .Subscribe(OnRemoteControlWindowEvent, OwsThreadOption.BackgroundThread);
        }

        private void OnRemoteControlWindowEvent(Evvovik.Sidexis.Business.Common.Contracts.Events.RemoteControlWindowMessage remoteControlWindowMessage)
        {
            EventRegistration[] eventRegistrations;
            // The list is copied under the lock so callbacks run without holding it. A callback
            // that registers or disposes a registration therefore cannot block on the lock or
            // change the list being enumerated.
            lock (this)
            {
                eventRegistrations = _eventRegistrations.ToArray();
            }

            foreach (var eventRegistration in eventRegistrations)
            {
                eventRegistration.Invoke(remoteControlWindowMessage);
            }
        }

        public IDisposable RegisterForChange(Action<RemoteControlWindowMessage> callback)
        {
            return new EventRegistration(this, callback);
        }

        private class EventRegistration : IDisposable
        {
            private readonly LegacyRemoteEventSource _legacyRemoteEventSource;
            /// <summary>
            /// This is not readonly because Dispose sets it to null.
            /// </summary>
            private Action<RemoteControlWindowMessage> _callback;

            public EventRegistration(LegacyRemoteEventSource legacyRemoteEventSource, Action<RemoteControlWindowMessage> callback)
            {
                _legacyRemoteEventSource = legacyRemoteEventSource;
                _callback = callback;

                lock (_legacyRemoteEventSource)
                {
                    _legacyRemoteEventSource._eventRegistrations.Add(this);
                }
            }

            public void Invoke(Evvovik.Sidexis.Business.Common.Contracts.Events.RemoteControlWindowMessage message)
            {
                // The field is read once into a local so a concurrent Dispose cannot clear it
                // between the null check and the call. A registration already in a copied array
                // can still be reached after Dispose, and the null check then skips it.
                var callback = _callback;
                if (callback != null)
                {
                    callback(new RemoteControlWindowMessage(message.Msg, message.WParam, message.LParam));
                }
            }

            public void Dispose()
            {
                lock (_legacyRemoteEventSource)
                {
                    _legacyRemoteEventSource._eventRegistrations.Remove(this);
                }

                _callback = null;
            }
        }
    }
}
