/*
 * Presentation event carrying a ProcessSlidaInputEventArgs payload, which has no members.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Events
{
    using VelnoLin.Tools.Extensions.Events;

    public class ProcessSlidaInputEvent : OwsCompositePresentationEvent<ProcessSlidaInputEventArgs>
    {
    }
}
