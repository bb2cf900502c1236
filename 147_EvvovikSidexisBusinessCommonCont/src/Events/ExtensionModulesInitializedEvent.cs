/*
 * Extension-module presentation event that shares ModulesInitializedEventArgs with the core
 * modules event.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Events
{
    using VelnoLin.Tools.Extensions.Events;

    public class ExtensionModulesInitializedEvent : OwsCompositePresentationEvent<ModulesInitializedEventArgs>
    {
    }
}
