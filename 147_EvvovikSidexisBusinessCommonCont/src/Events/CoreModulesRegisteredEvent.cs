/*
 * Presentation event whose payload carries a settable CanContinueInitialization flag.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Events
{
    using VelnoLin.Tools.Extensions.Events;

    public class CoreModulesRegisteredEvent : OwsCompositePresentationEvent<CoreModulesRegisteredEventArgs>
    {
    }
}
