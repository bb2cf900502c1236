namespace Evvovik.PatientManagement.ViewModel
{
    #region Using

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using VelnoLin.Business.MediaManagement.Contracts.Events.Images;
    using VelnoLin.Business.PatientManagement.Contracts;
    using VelnoLin.Business.Model.Contracts.Events;
    using VelnoLin.Presentation.Common.Contracts;
    using Evvovik.PatientManagement.Internal;
    using Evvovik.Sidexis.Business.Common.Contracts;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Tools.Extensions;
    using VelnoLin.Tools.Extensions.Media;
    using VelnoLin.Data.PatientManagement.Contracts;
    using Evvovik.PatientManagement.Data;

    #endregion

    public sealed partial class PatientCardViewModel : IDisposable, INotifyPropertyChanged
    {
        #region Event Handling

        private void OnMediaAcquired(VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents.MediaAcquisitionInfo eventArgs)
        {
            lock (_locker)
            {
                // The patient may be unset before loading or after disposal. Without a patient
                // there is nothing to compare against.
                if (_isDisposed || _patient == null)
                    return;

                var patientGuid = eventArgs.PatientGuid;
                Guid? currentPatientGuid = _patient?.Guid;

                // update on added media that is related to this patient
                if (patientGuid == currentPatientGuid)
                {
                    // This reloads the full media list for the patient instead of adding only the
                    // reported items.
                    ApplyAddedMedia(eventArgs.MediaInfos);
                }
            }
        }

        private void OnPreviewImageChanged(PreviewImageChangedArgs eventArgs)
        {
            lock (_locker)
            {
                if (_isDisposed || _patient == null)
                    return;

                Guid? currentPatientGuid = _patient?.Guid;

                // guard in case the patient doesnt match
                if (eventArgs.PatientGuid == currentPatientGuid)
                {
                    // update the preview image where required
                    ApplyPreviewImageChanged(eventArgs.MediaGuid, eventArgs.PreviewFilePath);
                }
            }
        }

        /// <summary>
        /// Re-populates the related media when the server has reconnected.
        /// </summary>
        /// <param name="args">Event arguments.</param>
        private void OnNotificationSystemConnectionChanged(ConnectionStateChangedEventArgument args)
        {
            // Only a server reconnect triggers a reload. This check runs before taking the lock,
            // so all other connection changes skip it.
            if (args.Type != ConnectionType.Server || args.State != ConnectionState.Connected)
                return;

            lock (_locker)
            {
                // Frequent ConnectionState changes will lead to multiple overlapping calls to OnDataInvalidatedAsync
                if (!_isDisposed && _patient != null)
                    OnDataInvalidatedAsync();
            }
        }

        /// <summary>
        ///     Update all displayed data after user selected/deselected show deleted data in the search options
        /// </summary>
        /// <param name="param"></param>
        private void OnShowDeletedDataChanged(bool param)
        {
            lock (_locker)
            {
                if (_patient != null && !_isDisposed)
                {
                    //update the media
                    UpdateRelatedMedia(_patient);

                    //update the last media session
                    UpdateLastMediaSession(_patient, forceSessionImageFetch: false);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Gets the latest media session details and updates the displayed data
        /// </summary>
        /// <param name="sessionGuid">Guid of the media session.</param>
        /// <param name="forceSessionImageFetch">
        /// If true, the session image fetch is forced.
        /// </param>
        private void ApplyUpdatedSession(Guid sessionGuid, bool forceSessionImageFetch = false)
        {
            lock (_locker)
            {
                if (_isDisposed)
                    return;

                // LastMediaSession might be not loaded yet, e.g. for newly started ordered examinations.
                if (LastMediaSession.Value?.IsCompleted != true)
                {
                    // update the last media session
                    UpdateLastMediaSession(_patient, forceSessionImageFetch: forceSessionImageFetch);
                    return;
                }

                var session = LastMediaSession.Value.Result;
                // A session without a model object, or the same session as the event, is
                // refreshed. An event for any other session leaves the displayed one as it is.
                if (session.MediaSession == null || session.MediaSession.Guid == sessionGuid)
                {
                    // update the last media session
                    UpdateLastMediaSession(_patient, forceSessionImageFetch: forceSessionImageFetch);
                }
            }
        }

        /// <summary>
        ///     Gets the media related to this patient asynchronously
        /// </summary>
        private void ApplyAddedMedia(IEnumerable<Guid> mediaGuids)
        {
            lock (_locker)
            {
                if (!_isDisposed)
                {
                    UpdateRelatedMedia(_patient);   // update the media
                }
            }
        }

        private void ApplyRemovedMedia(IEnumerable<Guid> mediaGuids)
        {
            lock (_locker)
            {
                if (!_isDisposed)
                {
                    if (RelatedMedia.Value?.IsCompleted == true)
                    {
                        // Keep the collection instance itself, so the deferred removal acts on the
                        // list that was current when the event arrived.
                        var itemsCollection = RelatedMedia.Value.Result.Items;

                        // Build the array under the lock, before the UI dispatch, so that
                        // enumerating the list later on the UI thread does not read it while it
                        // changes.
                        var removedItems = RelatedMedia.Value.Result.Items.Where(i => mediaGuids.Contains(i.Media.Info.Guid)).ToArray();

                        // The removal runs later on the UI thread, after the lock is released, and
                        // the caller does not wait for it.
                        ExecuteInUiContextAsync(() =>
                        {
                            foreach (var item in removedItems)
                            {
                                itemsCollection.Remove(item);
                            }
                        });
                    }
                    else
                    {
                        // While the first load is still pending, a full reload also picks up the
                        // removal.
                        UpdateRelatedMedia(_patient);   // initial loading not done yet
                    }
                }
            }
        }

        /// <summary>
        ///     Updates the preview image of the changed media item.
        /// </summary>
        private void ApplyPreviewImageChanged(Guid mediaGuid, string previewImagePath)
        {
            lock (_locker)
            {
                if (!_isDisposed)
                {
                    // This pattern also covers a null RelatedMedia value, which falls through to a
                    // full reload.
                    if (RelatedMedia.Value is { IsCompleted: true } tmpItems)
                    {
                        var items = tmpItems.Result.Items;
                        // If no item has this guid, no preview is updated and no reload happens.
                        var changedItem = items.FirstOrDefault(item => item.Media.Info.Guid.Equals(mediaGuid));

                        if (changedItem != null)
                        {
                            // The preview update runs through ExecuteProtectedAsync with the
                            // logger and the "UpdatePreviewImage" name, and the method does not
                            // wait for it.
                            Utilities.ExecuteProtectedAsync(() => changedItem.ReloadPreviewImageAsync(previewImagePath), _logger,
                                "UpdatePreviewImage");
                        }
                    }
                    else
                    {
                        UpdateRelatedMedia(_patient);   // update the media
                    }
                }
            }
        }

        /// <summary>
        /// The action runs after switching to the UI context. Callers hold the lock only until the
        /// switch starts, not while the action runs.
        /// </summary>
        private async void ExecuteInUiContextAsync(Action action)
        {
            await this.EnsureUiContext();
            action();
        }

        /// <summary>
        ///     Disposes Garbage.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="task"></param>
        private static void TryDispose<T>(Task<T> task)
            where T : class, IDisposable
            => (task?.IsCompleted == true ? task.Result : (T)null)?.Dispose();

        /// <summary>
        ///     Raises the property changed event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers there is nothing to raise.
            if (PropertyChanged == null)
                return;

            PropertyChanged(this, new(propertyName));
        }

        #endregion
    }
}
