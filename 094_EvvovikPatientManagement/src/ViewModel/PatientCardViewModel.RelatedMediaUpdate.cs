/*
 * Builds the media data for a patient card: a list of media collection items and a view model for
 * the patient's most recent media session. UpdateRelatedMedia(int) hands the work to
 * _updateRelatedMediaOperation, which runs the token overload. That overload loads summary
 * containers, filters them by deletion state and wraps each one in an item view model bound to the
 * patient. CreateMediaViewModelAsync waits for _initializationTask, asks the session manager for
 * the last session, loads its preview image and initializes a session view model. Both paths use
 * the patient field and MediaFilter to decide whether deleted data is included.
 */
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Contracts.Logging;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Controls.Tools;
using VelnoLin.Presentation.PatientManagement.Naming;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using Evvovik.PatientManagement.Data;
using Evvovik.Sidexis.Common.Resources.Properties;
using Evvovik.Sidexis.Presentation.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.PatientManagement.ViewModel
{
    public sealed partial class PatientCardViewModel : IDisposable, INotifyPropertyChanged
    {
        #region Private Methods

        private Task<MediaCollectionData> UpdateRelatedMedia(int delay = 0)
        {
            // The operation wrapper supplies the cancellation token for the token overload, and
            // the optional delay is passed through to it unchanged.
            return _updateRelatedMediaOperation.ExecuteAsync(
                cancellationToken => UpdateRelatedMedia(cancellationToken),
                delay);
        }

        private async Task<MediaCollectionData> UpdateRelatedMedia(CancellationToken cancellationToken)
        {
            // Checks for cancellation before any summaries are requested.
            cancellationToken.ThrowIfCancellationRequested();

            var mediaSummaryContainers = await UpdateRelatedMediaSummaries(cancellationToken)
                .ConfigureAwait(false);

            // Deleted media stays visible when the patient is itself deleted or the filter asks
            // for deleted data, and each kept container is paired with a new item view model whose
            // Model is the patient.
            var mediaViewModels = mediaSummaryContainers
                .Where(summaryContainer => summaryContainer.IsVisibleByDeletionState(patient.IsDeleted || MediaFilter.ShowDeletedData))
                .Select(mediaSummaryContainer => (mediaSummaryContainer, VelnoLin.Presentation.PatientManagement.Module.Current.Factory.Get<MediaCollectionItemViewModel>(x => x.With(y => y.Model, patient))))
                .ToArray();

            // Checking again after the projection lets a cancelled run throw instead of returning
            // half-built data.
            cancellationToken.ThrowIfCancellationRequested();

            var result = new MediaCollectionData();
            result.Patient = patient;
            result.TimespanThresholds = _timespanThresholds;
            // Only the view-model half of each pair goes into the collection, and SelectedItem is
            // cleared so nothing starts out selected.
            result.Items = new ObservableCollection<MediaCollectionItemViewModel>(mediaViewModels.Select(pair => pair.Item2));
            result.SelectedItem = null;

            return result;
        }

        private async Task<MediaSessionViewModel> CreateMediaViewModelAsync(CancellationToken cancellationToken)
        {
            // Without a patient there is no session to look up, so the caller receives null.
            if (patient == null)
            {
                return null;
            }

            await _initializationTask.ConfigureAwait(false);

            MediaSessionViewModel result;

            try
            {
                cancellationToken.ThrowIfCancellationRequested();

                var sessionSummary = await _mediaSessionManager.TryGetLastSessionAsync(
                    patient.Guid,
                    patient.IsDeleted || MediaFilter.ShowDeletedData,
                    cancellationToken)
                    .ConfigureAwait(false);

                // With no last session the card gets a plain session view model bound only to the
                // patient.
                if (sessionSummary == null)
                {
                    return VelnoLin.Presentation.PatientManagement.Module.Current.Factory.Get<MediaSessionViewModel>(x => x.With(y => y.Model, patient));
                }

                cancellationToken.ThrowIfCancellationRequested();

                // The preview is fetched only for a non-empty path, and forceSessionImageFetch is
                // passed through to the repository.
                var previewImage = string.IsNullOrEmpty(sessionSummary.PreviewFilePath)
                    ? null
                    : await _imageRepository.GetPreviewImageAsync(sessionSummary.PreviewFilePath, forceSessionImageFetch, cancellationToken)
                    .ConfigureAwait(false);

                // Takes the later of the two timestamps: created 10:00 and modified 12:00 gives
                // 12:00, while an equal or earlier LastModified falls back to the creation time.
                var lastModified = (sessionSummary.CreationTimeStamp < sessionSummary.LastModified
                    ? sessionSummary.LastModified
                    : sessionSummary.CreationTimeStamp)
                    .ToString(CultureInfo.CurrentCulture);

                // A null or blank title falls back to the untitled resource text for the caption.
                var localnDownloadCaption = string.IsNullOrWhiteSpace(sessionSummary.Title)
                    ? Resources.Title_Untitled
                    : sessionSummary.Title;

                // Anonymous sessions get an empty title, while the caption still holds the title
                // or its fallback.
                var title = sessionSummary.IsAnonymousSession ? string.Empty
					: sessionSummary.Title;

                var mediaViewModel = _mediaSessionViewModelFactory.Invoke();
                mediaViewModel.Initialize(patient, sessionSummary, lastModified, localnDownloadCaption, title, previewImage);

                result = mediaViewModel;
            }
            catch (OperationCanceledException)
            {
                // Cancellation and disposal fall back quietly to a plain view model bound to the
                // patient.
                result = VelnoLin.Presentation.PatientManagement.Module.Current.Factory.Get<MediaSessionViewModel>(x => x.With(y => y.Model, patient));
            }
            catch (ObjectDisposedException)
            {
                result = VelnoLin.Presentation.PatientManagement.Module.Current.Factory.Get<MediaSessionViewModel>(x => x.With(y => y.Model, patient));
            }
            catch (Exception exception)
            {
                // Any other failure is logged with the patient's guid before the same fallback is
                // used.
                _logger.Error(string.Format("Could not get last session for patient [guid={0}]", patient.Guid), exception);
                result = VelnoLin.Presentation.PatientManagement.Module.Current.Factory.Get<MediaSessionViewModel>(x => x.With(y => y.Model, patient));
            }

            return result;
        }

        private ValueTuple<IMediaSummaryContainer, MediaCollectionItemViewModel>[] IterateOverCollection(IEnumerable<IMediaSummaryContainer> mediaSummaryContainers)
        {
            // Keeps the containers that pass IsVisibleMediaSummaryContainer and pairs each one
            // with a fresh factory-made item, materialized so that each item is created only once.
            return mediaSummaryContainers
                .Where(IsVisibleMediaSummaryContainer)
                .Select(mediaSummaryContainer => (mediaSummaryContainer, _mediaCollectionItemViewModelFactory.Invoke()))
                .ToArray();
        }

        private async Task<IMediaSummaryContainer[]> UpdateRelatedMediaSummaries(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // The 250 ms wait is cancellable, so a cancel during the wait throws
            // OperationCanceledException.
            await Task.Delay(250, cancellationToken)
                .ConfigureAwait(false);

            // An empty array here leaves the caller with an empty Items collection.
            var result = new IMediaSummaryContainer[0];

            cancellationToken.ThrowIfCancellationRequested();

            return result;
        }

        #endregion Private Methods
    }
}
