/*
 * On loading, subscribes the view model to finding created, deleted and modified events for the
 * currently registered patient; on unloading, one UnsubscribeAllAsync call on the same
 * subscription object drops them.
 */
using VelnoLin.Business.FindingManagement.Contracts.FindingEvents;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Presentation.Diagnosis.Contracts;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.Presentation.Diagnosis
{
    /// <summary>
    /// Viewmodel for the diagnosis module.
    /// </summary>
    internal sealed partial class DiagnosisViewModel : ViewModelBase, IDiagnosisViewModel
    {
        /// <inheritdoc />
        public override async Task OnLoading(CancellationToken ct)
        {
            // The null-conditional access gives a null Guid when no patient is registered, instead
            // of throwing.
            var patientGuid = _patientRegistrationManager.RegisteredPatient?.Guid;

            // With no registered patient nothing is subscribed, and loading just completes.
            if (patientGuid.HasValue)
            {
                // Each subscription gets the patient's Guid and the caller's token, and is awaited
                // before the next starts; ConfigureAwait(false) lets later steps resume off the
                // captured context.
                await _patientRelatedSubscriptions.SubscribeAsync<FindingCreatedEvent, FindingCreatedEventArgument>(
                    OnFindingCreatedEventReceived,
                    patientGuid.Value,
                    ct,
                    OwsThreadOption.Async)
                    .ConfigureAwait(false);

                // Deletions get the same patient scope and thread option as creations.
                await _patientRelatedSubscriptions.SubscribeAsync<FindingDeletedEvent, FindingDeletedEventArgument>(
                    OnFindingDeletedEventReceived,
                    patientGuid.Value,
                    ct,
                    OwsThreadOption.Async)
                    .ConfigureAwait(false);

                // Modifications complete the set of three finding events.
                await _patientRelatedSubscriptions.SubscribeAsync<FindingModifiedEvent, FindingModifiedEventArgument>(
                    OnFindingModifiedEventReceived,
                    patientGuid.Value,
                    ct,
                    OwsThreadOption.Async)
                    .ConfigureAwait(false);
            }
        }

        /// <inheritdoc />
        public override async Task OnUnloading(CancellationToken ct) => await _patientRelatedSubscriptions.UnsubscribeAllAsync().ConfigureAwait(false);
    }
}
