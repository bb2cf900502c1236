/*
 * Subscribes the catalog's media handlers to events scoped to one patient, keyed by that patient's
 * handle, through the shared `_patientRelatedEventSubscriptions` collection. Registration runs
 * under `_eventregistrationSemaphore`, so overlapping calls take turns instead of interleaving
 * their subscriptions.
 */
using VelnoLin.Business.MediaManagement.Contracts.Events.Images;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Types;
using System;
using System.Threading;

using MediaImportedEventArgument = VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents.MediaImportInfo;

namespace Evvovik.Business.MediaManagement
{
	public abstract partial class MediaCatalogModelBase : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Because the method is async void, the caller cannot await it and gets control back at
        /// the first pending await, so registration may still be running after the call returns.
        /// </summary>
        private async void RegisterEvents(IPatientModel currentPatient)
        {
            // A null patient returns at once, without taking the semaphore or subscribing
            // anything.
            if (currentPatient is not null)
            {
                // We wait here until the last run of this has been finished and release the semaphore lock after that
                await _eventregistrationSemaphore.WaitAsync().ConfigureAwait(false);

                try
                {
                    // Each subscription is awaited in turn with `CancellationToken.None`, so none
                    // can be cancelled. If one throws, the remaining subscriptions in this block
                    // are skipped.
                    await _patientRelatedEventSubscriptions.SubscribeAsync<MediaAddedEvent, MediaAddedEventArgument>(OnMediaAdded, currentPatient.Handle, CancellationToken.None).ConfigureAwait(false);
                    await _patientRelatedEventSubscriptions.SubscribeAsync<MediaDeletedEvent, MediaDeletedArgument>(OnMediaDeleted, currentPatient.Handle, CancellationToken.None).ConfigureAwait(false);
                    await _patientRelatedEventSubscriptions.SubscribeAsync<MediaHideEvent, MediaHideEventArgument>(OnMediaHide, currentPatient.Handle, CancellationToken.None).ConfigureAwait(false);
                    await _patientRelatedEventSubscriptions.SubscribeAsync<MediaChangedEvent, MediaChangedEventArgument>(OnMediaChanged, currentPatient.Handle, CancellationToken.None).ConfigureAwait(false);
                    await _patientRelatedEventSubscriptions.SubscribeAsync<MediaInsourcedEvent, MediaInsourcedEventArgument>(OnMediaInsourced, currentPatient.Handle, CancellationToken.None).ConfigureAwait(false);

                    await _patientRelatedEventSubscriptions.SubscribeAsync<PreviewImageChangedEvent, PreviewImageChangedArgs>(OnPreviewImageChanged, currentPatient.Handle, CancellationToken.None).ConfigureAwait(false);

                    await _patientRelatedEventSubscriptions.SubscribeAsync<MediaImportedEvent, MediaImportedEventArgument>(OnMediaImported, currentPatient.Handle, CancellationToken.None).ConfigureAwait(false);

                    // This line is logged only if the seven subscriptions above all completed
                    // without throwing.
                    _logger.LogInformation("Registering now");

                    await _patientRelatedEventSubscriptions.SubscribeAsync<AcquisitionCompletedEvent, MediaAcquisitionInfo>(OnMediaAcquired, currentPatient.Handle, CancellationToken.None).ConfigureAwait(false);
                    await _patientRelatedEventSubscriptions.SubscribeAsync<ExposureCreatedEvent, ExposureCreatedInfo>(OnExposureCreated, currentPatient.Handle, CancellationToken.None).ConfigureAwait(false);
                }
                finally
                {
                    // Releasing in `finally` keeps a failed subscription from leaving the
                    // semaphore taken, which would block every later registration forever.
                    _eventregistrationSemaphore.Release();
                }
            }
        }

    }
}
