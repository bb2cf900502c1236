/*
 * Presentation event whose payload is a SystemHealthEventArgument with a state and messages.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Events
{
    using VelnoLin.Tools.Extensions.Events;

    public class SystemHealthEvent : OwsCompositePresentationEvent<SystemHealthEventArgument>
    {
    }
}
