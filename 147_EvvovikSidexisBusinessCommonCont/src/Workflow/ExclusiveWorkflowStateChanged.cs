using VelnoLin.Tools.Extensions.Events;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>Event to signal changes in the exclusive workflow state.</summary>
    public class ExclusiveWorkflowStateChanged :OwsCompositePresentationEvent<bool>
    {
    }
}
