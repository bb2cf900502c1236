/*
 * Groups two acquisition presentation events. Both carry an untyped object payload, so subscribers
 * must cast it themselves.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Events
{
    using VelnoLin.Tools.Extensions.Events;

    public class AcquisitionEvents
    {
        public class DirectDentalDevicesAvailableEvent : OwsCompositePresentationEvent<object>
        {
        }

        public class DirectDentalIntegrateAvailableDevicesEvent : OwsCompositePresentationEvent<object>
        {
        }
    }
}
