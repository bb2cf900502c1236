/*
 * Cancels event subscriptions in two fire-and-forget steps: global subscriptions are dropped
 * directly, while patient-related ones are dropped only while holding _eventregistrationSemaphore.
 */
using VelnoLin.Tools.Types;

namespace Evvovik.Business.MediaManagement
{
    /// <summary>
    /// Abstract class representing a media catalog model.
    /// </summary>
    public abstract partial class MediaCatalogModelBase : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Being async void, callers cannot await completion, so unsubscription may still be
        /// running after the call returns.
        /// </summary>
        async void DeregisterFromGlobalNotificationsAndEventsAsync()
        {
            await _globalEventSubscriptions.UnsubscribeAllAsync().ConfigureAwait(false);
        }

        async void DeregisterFromPatientRelatedNotificationsAndEventsAsync()
        {
            _logger.Info("DeregisterFromPatientRelatedNotificationsAndEventsAsync");
            await _eventregistrationSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                await _patientRelatedEventSubscriptions.UnsubscribeAllAsync().ConfigureAwait(false);
            }
            finally
            {
                // Releasing in finally frees the semaphore even if unsubscription throws, so later
                // waiters are not blocked forever.
                _eventregistrationSemaphore.Release();
            }
        }
    }
}
