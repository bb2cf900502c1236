/*
 * Presentation event whose ModulesInitializedEventArgs payload carries initialization errors.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Events
{
    using VelnoLin.Tools.Extensions.Events;

    public class CoreModulesInitializedEvent : OwsCompositePresentationEvent<ModulesInitializedEventArgs>
    {
    }
}
