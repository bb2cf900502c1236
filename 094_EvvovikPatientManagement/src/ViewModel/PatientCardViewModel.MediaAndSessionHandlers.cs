#pragma warning disable 618

using System;
using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.Events;
using MediaEvents = VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents;
using SessionEvents = VelnoLin.Business.MediaManagement.Contracts.Events.SessionEvents;
using VelnoLin.Business.PatientManagement.Contracts;

namespace Evvovik.PatientManagement.ViewModel
{
    public sealed partial class PatientCardViewModel : IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Handles the MediaMoved event. Updates the count indicator if a the moved media belongs to the selected patient.
        /// </summary>
        /// <param name="eventArgs">An instance containing the guid of the corresponding media and patient.</param>
        /// <remarks>
        /// The view model automatically unregisters itself after its living time. Therefore, the event handlers may still be called after
        /// life time. For this matter we are in addition checking, if 'this' is still alive.
        /// </remarks>
        /// <example>
        /// View model lives until 'this.Dispose()' is called by a caller.
        /// </example>
        private void OnMediaMoved(MediaEvents.MediaMovedArgument eventArgs)
        {
            // All handlers take the same lock as disposal, so the disposed check and the refresh
            // cannot interleave with Dispose running on another thread.
            lock (_locker)
            {
                // Handlers may still be invoked after disposal; returning here keeps a disposed
                // card from touching its patient or lists.
                if (_isDisposed == true)
                {
                    return;
                }

                // The patient is read once under the lock; when no patient is shown there is
                // nothing to compare against, so the event is dropped.
                var patientGuid = _patient?.Guid;

                if (patientGuid == null)
                {
                    return;
                }

                // A move concerns two patients, so the card refreshes when the shown patient is
                // either the source or the destination of the move.
                if (eventArgs.SourcePatientGuid == patientGuid.Value || eventArgs.DestinationPatientGuid == patientGuid.Value)
                {
                    // A move changes which media belong to the patient, so the related media are
                    // recomputed instead of applying a delta.
                    UpdateRelatedMedia(_patient);
                }
            }
        }

        /// <summary>
        /// Handles the MediaAdded event. Updates the corresponding count indicators, if added media belongs to the selected patient.
        /// </summary>
        /// <param name="eventArgs">An instance containing the guids of the corresponding media and patient.</param>
        /// <remarks>
        /// The view model automatically unregisters itself after its living time. Therefore, the event handlers may still be called after
        /// life time. For this matter we are in addition checking, if 'this' is still alive.
        /// </remarks>
        /// <example>
        /// View model lives until 'this.Dispose()' is called by a caller.
        /// </example>
        private void OnMediaAdded(MediaEvents.MediaEventArgument eventArgs)
        {
            lock (_locker)
            {
                if (_isDisposed == true)
                {
                    return;
                }

                var patientGuid = eventArgs.PatientGuid;
                var currentPatientGuid = _patient?.Guid;

                // Both guids must be present; an event without a patient guid never matches, even
                // while no patient is shown.
                if (patientGuid != null && currentPatientGuid != null && patientGuid == currentPatientGuid)
                {
                    // Added media are appended from the event's guids rather than reloading all
                    // related media.
                    ApplyAddedMedia(eventArgs.MediaGuids);
                }
            }
        }

        /// <summary>
        /// Handles the MediaDeleted event. Updates the corresponding count indicator if deleted media belongs to the selected patient.
        /// </summary>
        /// <param name="eventArgs">An instance containing the guids of the corresponding media and patient.</param>
        /// <remarks>
        /// The view model automatically unregisters itself after its living time. Therefore, the event handlers may still be called after
        /// life time. For this matter we are in addition checking, if 'this' is still alive.
        /// </remarks>
        /// <example>
        /// View model lives until 'this.Dispose()' is called by a caller.
        /// </example>
        private void OnMediaDeleted(MediaEvents.MediaDeletedArgument eventArgs)
        {
            lock (_locker)
            {
                if (_isDisposed == true)
                {
                    return;
                }

                var patientGuid = eventArgs.PatientGuid;
                var currentPatientGuid = _patient?.Guid;

                if (patientGuid != null && currentPatientGuid != null && patientGuid == currentPatientGuid)
                {
                    // Deletion triggers a full recount of the patient's related media, the same
                    // path a move uses.
                    UpdateRelatedMedia(_patient);
                }
            }
        }

        /// <summary>
        /// Handles the MediaSessionChanged event. Appends new media created by the camera or imported to the list if the session belongs to the selected patient.
        /// </summary>
        /// <param name="eventArgs">An instance containing the guid of the corresponding sessions and patient.</param>
        /// <remarks>
        /// The view model automatically unregisters itself after its living time. Therefore, the event handlers may still be called after
        /// life time. For this matter we are in addition checking, if 'this' is still alive.
        /// </remarks>
        /// <example>
        /// View model lives until 'this.Dispose()' is called by a caller.
        /// </example>
        private void OnMediaSessionChanged(SessionEvents.SessionPersistanceChangedArgs eventArgs)
        {
            lock (_locker)
            {
                if (_isDisposed == true)
                {
                    return;
                }

                var patientGuid = _patient?.Guid;

                // Guards against an empty card before comparing with the event's patient guid.
                if (patientGuid != null && eventArgs.PatientGuid == patientGuid.Value)
                {
                    // True marks a persistence change, as opposed to a title change, which passes
                    // false for the same session update.
                    ApplyUpdatedSession(eventArgs.SessionGuid, true);
                }
            }
        }

        /// <summary>
        /// Handles the MediaSessionTitleChanged event. Updates the session in the list if the session belongs to the selected patient.
        /// </summary>
        /// <param name="eventArgs">An instance containing the guid of the corresponding sessions and patient.</param>
        /// <remarks>
        /// The view model automatically unregisters itself after its living time. Therefore, the event handlers may still be called after
        /// life time. For this matter we are in addition checking, if 'this' is still alive.
        /// </remarks>
        /// <example>
        /// View model lives until 'this.Dispose()' is called by a caller.
        /// </example>
        private void OnMediaSessionTitleChanged(SessionEvents.SessionTitleChangedArgs eventArgs)
        {
            lock (_locker)
            {
                if (_isDisposed == true)
                {
                    return;
                }

                var patientGuid = _patient?.Guid;

                if (patientGuid != null)
                {
                    // Only the title differs here, so the session is updated in place with the
                    // flag set to false.
                    ApplyUpdatedSession(eventArgs.SessionGuid, false);
                }
            }
        }

        /// <summary>
        /// Handles the MediaImported event. Appends new media created by the image import to the list if it belongs to the selected patient.
        /// </summary>
        /// <param name="eventArgs">An instance containing the guid of the corresponding media and patient.</param>
        /// <remarks>
        /// The view model automatically unregisters itself after its living time. Therefore, the event handlers may still be called after
        /// life time. For this matter we are in addition checking, if 'this' is still alive.
        /// </remarks>
        /// <example>
        /// View model lives until 'this.Dispose()' is called by a caller.
        /// </example>
        private void OnMediaImported(MediaEvents.MediaImportInfo eventArgs)
        {
            lock (_locker)
            {
                if (_isDisposed == true)
                {
                    return;
                }

                // The shown patient is compared directly, without a local copy; this is consistent
                // because the lock is held for the whole check.
                if (eventArgs.PatientGuid != null && _patient != null && eventArgs.PatientGuid == _patient.Guid)
                {
                    // Imported media arrive as media infos, which are appended just like media
                    // added by other sources.
                    ApplyAddedMedia(eventArgs.MediaInfos);
                }
            }
        }
    }
}
