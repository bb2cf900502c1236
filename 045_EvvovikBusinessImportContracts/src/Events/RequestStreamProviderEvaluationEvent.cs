using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;

namespace Evvovik.Business.Import.Contracts.Events
{
    /// <summary>
    /// Event to be fired by the plugins to forward their evaluated media information to <see cref="IImportWorkerInternal"/>
    /// </summary>
    public class RequestStreamProviderEvaluationEvent : OwsCompositePresentationEvent<StreamProviderEvaluationEventArgs>
    { }
}
