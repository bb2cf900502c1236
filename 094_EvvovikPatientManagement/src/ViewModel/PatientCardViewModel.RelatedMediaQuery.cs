/*
 * Builds the media list shown for the current patient's card. GetRelatedMediaAsync waits for the
 * view model's initialization task, then asks BuildMediaSummaryContainers to fetch the patient's
 * media summaries and wrap them in containers on a background thread. Each container becomes a
 * MediaCollectionItemViewModel, and the items are gathered into a MediaCollectionData, with the
 * first item selected. The items are then initialized one at a time. Cancellation, disposal or any
 * other failure drops the partial result and returns GetRelatedMedia(patient) instead.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using Evvovik.PatientManagement.Data;

namespace Evvovik.PatientManagement.ViewModel
{
    /// <summary>
    /// Patient card view model for the medical record view;
    /// contains all patient related properties and data which is shown in the card tabs in the medical record
    /// </summary>
    public sealed partial class PatientCardViewModel : IDisposable, INotifyPropertyChanged
    {
        #region Methods

        /// <summary>
        /// Returns null when no patient is set; otherwise returns either the asynchronously built
        /// collection or the GetRelatedMedia fallback.
        /// </summary>
        public async Task<MediaCollectionData> GetRelatedMediaAsync(CancellationToken cancellationToken)
        {
            var retVal = (MediaCollectionData)null;

            if (patient == null)
            {
                return null;
            }

            // This await sits outside the try, so a fault in the initialization task reaches the
            // caller rather than the fallback.
            await _initializationTask.ConfigureAwait(false);

            try
            {
                // ConfigureAwait needed to avoid UI deadlock:
                var mediaSummaries = await BuildMediaSummaryContainers(cancellationToken)
                    .ConfigureAwait(false);

                // Checked right after the fetch so a cancelled request builds no view models.
                cancellationToken.ThrowIfCancellationRequested();

                // Map media summary containers to just the item we care about to reduce memory usage.
                var correlationItems = mediaSummaries.Select(summaryContainer =>
                    (summaryContainer,
                        new MediaCollectionItemViewModel(summaryContainer.Info.MediaDescriptor.Classification,
                                summaryContainer.Info.DateCreated, summaryContainer.Info.DateUpdated)
                        { IsEnabled = summaryContainer is not MediaSummaryContainerLoadErrorDescriptor }))
                    .ToArray();

                // Items keep the container order, so SelectedItem becomes the first container's
                // item, or null when there are none.
                var items = correlationItems.Select(correlationItem => correlationItem.Item2).ToArray();

                retVal = new MediaCollectionData()
                {
                    Patient = patient,
                    TimespanThresholds = _timespanThresholds,
                    Items = new ObservableCollection<MediaCollectionItemViewModel>(items)
                };

                // Default Select first item.
                retVal.SelectedItem = items.FirstOrDefault();

                // A second check skips the initialization loop when cancellation arrived while the
                // collection was being built.
                cancellationToken.ThrowIfCancellationRequested();

                // Initialize the items one after another.
                foreach (var correlationItem in correlationItems)
                {
                    // Awaited one by one; each item receives the shared collection and its own
                    // container, and cancelling mid-loop leaves earlier items initialized.
                    await correlationItem.Item2.InitializeAsync(retVal, correlationItem.Item1, cancellationToken)
                        .ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException e)
            {
                // The partly built collection is disposed before the fallback replaces it.
                retVal?.Dispose();
                retVal = GetRelatedMedia(patient);
            }
            catch (ObjectDisposedException e)
            {
                retVal?.Dispose();
                retVal = GetRelatedMedia(patient);
            }
            catch (Exception exception)
            {
                // Unexpected errors are logged with the patient guid before falling back.
                _logger.Error(string.Format("Could not get related media for patient [guid={0}]", patient.Guid), exception);
                retVal = GetRelatedMedia(patient);
            }
            return retVal;
        }

        /// <summary>
        /// Fetches the patient's media list, then builds containers on a thread-pool thread from
        /// the summaries passed through OnlyStateComplete.
        /// </summary>
        private async Task<IMediaSummaryContainer[]> BuildMediaSummaryContainers(
            CancellationToken cancellationToken)
        {
            // Pull media associated to the patient.
            IMediaSummarySet mediaSummaries = await _mediaManager.FetchMediaListAsync(patient, cancellationToken)
                .ConfigureAwait(false);

            // Grab containers of the complete media summaries in the background.
            var containers = await Task.Run(() =>
                    _mediaSummaryContainerBuilder.BuildContainer(mediaSummaries.OnlyStateComplete(), true))
                .ConfigureAwait(false);

            // Materializes the containers so the caller can enumerate them more than once.
            return containers.ToArray();
        }
        #endregion
    }
}
