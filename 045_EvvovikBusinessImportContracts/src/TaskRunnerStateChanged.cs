/*
 * Event whose bool payload reports a change in task runner state.
 */
using VelnoLin.Tools.Extensions.Events;

namespace Evvovik.Business.Import.Contracts
{
    public class TaskRunnerStateChanged : OwsCompositePresentationEvent<bool>
    {
    }
}
