/*
 * Publish-subscribe contract: Signal takes a ViewsetChangedPayload, and the Changed event carries
 * the same payload type to its subscribers.
 */
using System;


namespace Evvovik.Sidexis.Business.Common.Contracts.Viewsets
{
    public interface IViewsetChangedBroker
    {
        event Action<ViewsetChangedPayload> Changed;

        void Signal(ViewsetChangedPayload payload);
    }
}
