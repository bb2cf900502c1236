/*
 * Registers this model with the global media-moved and patient-registration-changed events, and
 * tears down every subscription it holds when it is finished. Teardown empties the shared media
 * GUID list under its lock, tells listeners the list was cleared, and releases the registration
 * semaphore.
 */
using System.Threading;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.MediaManagement;

namespace Evvovik.Business.MediaManagement
{
    /// <summary>
    /// Provides a base model for media catalog models.
    /// </summary>
    public abstract partial class MediaCatalogModelBase : NotifyPropertyChangedBase
    {
        #region Private Methods

        /// <summary>
        /// Because the method is async void, callers cannot await it, so both subscriptions may
        /// finish only after it has returned.
        /// </summary>
        private async void SubscribeToGlobalEvents()
        {
            await _globalEventSubscriptions.SubscribeAsync<MediaMovedEvent, MediaMovedArgument>(OnMediaMoved, CancellationToken.None, OwsThreadOption.PublisherThread).ConfigureAwait(false);
            await _globalEventSubscriptions.SubscribeAsync<PatientRegistrationChangedEvent, PatientRegistrationChangedEventArgs>(OnPatientRegistrationChanged, CancellationToken.None, OwsThreadOption.PublisherThread).ConfigureAwait(false);
        }

        private async void UnsubscribeAll()
        {
            // Each subscription collection is unsubscribed before it is disposed.
            await _globalEventSubscriptions.UnsubscribeAllAsync().ConfigureAwait(false);
            _globalEventSubscriptions.Dispose();

            await _patientRelatedEventSubscriptions.UnsubscribeAllAsync().ConfigureAwait(false);
            _patientRelatedEventSubscriptions.Dispose();

            MediaFilter.ShowDeletedDataChanged -= OnShowDeletedDataChanged;
            _eventAggregator.GetEvent<LayoutEvents.WorkspaceChangedEvent>().Unsubscribe(OnViewActivated);

            // The list is cleared and the clear notification raised under the same lock, so other
            // code locking it never sees a cleared list without the notification.
            lock (_mediaGuidListLock)
            {
                _mediaGuidList.Clear();
                RaiseNotifyListChanged(NotifyListChangedAction.Clear);
            }

            // The semaphore is disposed only after all the subscriptions and handlers above are
            // removed.
            _eventregistrationSemaphore.Dispose();
        }
        #endregion
    }
}
