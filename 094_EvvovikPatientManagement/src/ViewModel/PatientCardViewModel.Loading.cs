using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using Evvovik.PatientManagement.Data;
using Evvovik.PatientManagement.Internal;
using SidexisResources = Evvovik.Sidexis.Common.Resources.Properties.Resources;

namespace Evvovik.PatientManagement.ViewModel
{
    /// <summary>
    /// The loaders behind the card's value boxes; each runs through its own executor, so a newer
    /// patient supersedes a pending load, and waits for the card's initialization first.
    /// </summary>
    public sealed partial class PatientCardViewModel
    {
        /// <summary>
        /// The photo of <paramref name="patient"/> after <paramref name="delay"/> ms; null when there
        /// is no patient or no photo.
        /// </summary>
        private Task<ImageSource> GetPatientImageAsync(IPatientModel patient, int delay)
        {
            return _updatePatientImageOperation.ExecuteAsync<ImageSource>(async cancellationToken =>
            {
                if (patient == null)
                    return null;

                await _initializationTask.ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();

                var stream = await patient.GetPatientImageAsync().ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();

                return stream?.ToBitmapImage();
            }, delay, CancellationToken.None);
        }

        /// <summary>
        /// The complete media of <paramref name="patient"/> that the deletion filter shows, as
        /// initialized items with the first one selected; null without a patient.
        /// </summary>
        private Task<MediaCollectionData> GetRelatedMediaAsync(IPatientModel patient, int delay)
        {
            return _updateRelatedMediaOperation.ExecuteAsync(async cancellationToken =>
            {
                if (patient == null)
                    return null;

                await _initializationTask.ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();

                var showDeleted = patient.IsDeleted || MediaFilter.ShowDeletedData;
                var containers = await Task.Run(() => _mediaSummaryContainerBuilder
                        .BuildContainer(_mediaSummaryGateway.GetSummarySet(patient).OnlyStateComplete(), true)
                        .Where(container => container.IsVisibleByDeletionState(showDeleted))
                        .ToArray(), cancellationToken)
                    .ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();

                var items = containers
                    .Select(container => (container, item: _mediaCollectionItemViewModelFactory()))
                    .ToArray();

                var data = new MediaCollectionData
                {
                    Patient = patient,
                    TimespanThresholds = _timespanThresholds,
                    Items = new ObservableCollection<MediaCollectionItemViewModel>(items.Select(pair => pair.item)),
                };
                data.SelectedItem = data.Items.FirstOrDefault();

                try
                {
                    // One after another, so a failing item stops the rest.
                    foreach (var (container, item) in items)
                        await item.InitializeAsync(data, container, cancellationToken).ConfigureAwait(false);
                }
                catch
                {
                    data.Dispose();
                    throw;
                }

                return data;
            }, delay, CancellationToken.None);
        }

        /// <summary>
        /// A session view for the last media session of <paramref name="patient"/> (an empty one
        /// when it has none); null without a patient.
        /// </summary>
        private Task<MediaSessionViewModel> GetMediaSessionViewModelForLastSessionAsync(IPatientModel patient, int delay, bool forceSessionImageFetch)
        {
            return _updateLastMediaSessionOperation.ExecuteAsync(async cancellationToken =>
            {
                if (patient == null)
                    return null;

                await _initializationTask.ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();

                var session = await _mediaSessionManager
                    .TryGetLastSessionAsync(patient.Guid, patient.IsDeleted || MediaFilter.ShowDeletedData, cancellationToken)
                    .ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();

                var viewModel = _mediaSessionViewModelFactory();
                if (session == null)
                {
                    viewModel.Initialize(patient, null, null, null, null, null);
                    return viewModel;
                }

                var previewImage = string.IsNullOrEmpty(session.PreviewFilePath)
                    ? null
                    : await _imageRepository.GetPreviewImageAsync(session.PreviewFilePath, forceSessionImageFetch, cancellationToken).ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();

                // The later of creation and last change is shown.
                var sessionDate = (session.CreationTimeStamp < session.LastModified ? session.LastModified : session.CreationTimeStamp)
                    .ToString(CultureInfo.CurrentCulture);
                var sessionName = string.IsNullOrWhiteSpace(session.Title) ? SidexisResources.Title_Untitled : session.Title;
                var sessionToolTip = session.IsAnonymousSession ? string.Empty : session.Title;

                viewModel.Initialize(patient, session, sessionDate, sessionName, sessionToolTip, previewImage as BitmapImage);
                return viewModel;
            }, delay, CancellationToken.None);
        }

        /// <summary>
        /// Fills the text boxes of the card from <paramref name="patient"/> (empty without one).
        /// </summary>
        private Task UpdatePatientDetailsAsync(IPatientModel patient)
        {
            return _updatePatientDetailsOperation.ExecuteAsync(async cancellationToken =>
            {
                await _initializationTask.ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();

                LastName.Value = Task.FromResult(patient?.LastName);
                FirstName.Value = Task.FromResult(patient?.FirstName);
                CardID.Value = Task.FromResult(patient?.CardId);
                BirthDate.Value = Task.FromResult(Utilities.ConvertToString(patient?.BirthDate));
                BirthPlace.Value = Task.FromResult(patient?.Birthplace);
                InsuranceNumber.Value = Task.FromResult(patient?.InsuranceNumber);
                EntryDate.Value = Task.FromResult(Utilities.ConvertToString(patient?.EntryDate));
                LatestMediaDate.Value = Task.FromResult(Utilities.ConvertToString(patient?.LatestMediaDate));
                Gender.Value = Task.FromResult(patient?.Gender ?? default(Sex));
                // The doctor may have to be read from the store, so it is not awaited here.
                AttendingDoctor.Value = Utilities.ExecuteProtectedAsync(
                    () => Task.Run(() => patient?.TryGetAttendingDoctor(), cancellationToken),
                    _logger,
                    nameof(IPatientModel.TryGetAttendingDoctor));
            });
        }

        /// <summary>
        /// Whether a field is shown: the HIPAA switch only applies to the card when the
        /// configuration is used on the patient details; else every field shows.
        /// </summary>
        private static bool GetVisibility(bool show, HipaaConfiguration configuration)
        {
            if (!configuration.UseOnPatientDetails)
                return true;

            return show;
        }

        /// <summary>
        /// Whether the update from <paramref name="oldPatientModel"/> to the current patient changes
        /// which media and sessions the card lists (its deletion state); loaded results stay
        /// valid otherwise.
        /// </summary>
        private bool HasPatientChanged(IPatientModel oldPatientModel)
        {
            if (oldPatientModel == null || _patient == null)
                return !ReferenceEquals(oldPatientModel, _patient);

            return _patient.IsDeleted != oldPatientModel.IsDeleted;
        }
    }
}
