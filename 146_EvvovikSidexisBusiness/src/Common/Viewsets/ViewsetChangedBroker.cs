/*
 * Relays viewset change payloads to subscribers: handlers added to Changed are combined into one
 * shared multicast object, and Signal passes each payload to it.
 */
using System;
using VelnoLin.Tools.Weak;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;

namespace Evvovik.Sidexis.Business.Common.Viewsets
{
    public class ViewsetChangedBroker : IViewsetChangedBroker
    {
        private static readonly Action NoOperation = () => { };

        private OwsWeakMulticastDelegate _changed;

        public ViewsetChangedBroker()
        {
            // Seeding with the no-op keeps _changed non-null before any handler subscribes, so
            // Signal needs no null check.
            _changed = OwsWeakMulticastDelegate.CombineUnique(null, NoOperation);
        }

        public event Action<ViewsetChangedPayload> Changed
        {
            add { _changed = OwsWeakMulticastDelegate.CombineUnique(_changed, value); }
            remove { _changed = OwsWeakMulticastDelegate.Remove(_changed, value); }
        }

        public void Signal(ViewsetChangedPayload payload)
        {
            _changed.InvokeSafe(payload);
        }
    }
}
