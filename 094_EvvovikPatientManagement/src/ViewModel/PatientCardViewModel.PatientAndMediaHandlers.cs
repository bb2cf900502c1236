/*
 * Handlers for patient selection, user list, HIPAA configuration, patient image and media events
 * keep the patient card in step with the patient it shows. Every handler except the HIPAA one
 * takes _locker and returns early once _isDisposed is set, so these updates run one at a time and
 * stop after disposal. A selection change either refreshes the same patient in place or switches
 * to another one through AssignPatient. Media events are first matched against the shown patient's
 * Guid and only then add, remove or reload media.
 */
using System;
using System.ComponentModel;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Presentation.Controls;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Events;
using MediaEvents = VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents;
using System.Windows;
using Evvovik.Sidexis.Business.Common.Contracts;
using VelnoLin.Shell.Contracts;
using VelnoLin.Resources;
using VelnoLin.Tools;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.UserManagement.Contracts.Events;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Events;
using Evvovik.PatientManagement.Data;
using Evvovik.PatientManagement.Events;

#nullable enable
namespace Evvovik.PatientManagement.ViewModel
{
    public sealed partial class PatientCardViewModel : IDisposable, INotifyPropertyChanged
    {
        private void OnPatientSelectionChanged(PatientSelectionChangedEventArgs eventArgs)
        {
            IPatientModel? newPatientModel = eventArgs.NewUserModel;

            lock (_locker)
            {
                // Nothing happens when the incoming model equals the current one, including when
                // both are null.
                if (_isDisposed || Equals(_patient, newPatientModel))
                    return;

                // A different instance with the same Guid is an edit of the shown patient and is
                // refreshed in place. A different Guid, or null on either side, switches patients;
                // for example, old null and new non-null goes to AssignPatient.
                if (_patient is not null && newPatientModel is not null
                    && _patient.Guid == newPatientModel.Guid)
                    OnPatientUpdated(newPatientModel);
                else
                    AssignPatient(newPatientModel);
            }
        }

        private void OnUserListChanged(UserListChangedEventArgs eventArgs)
        {
            lock (_locker)
            {
                if (_isDisposed || _patient is null)
                    return;

                // A changed user list only refreshes the details of the current patient; media are
                // left as they are.
                UpdatePatientDetails(_patient);
            }
        }

        private void OnHipaaConfigurationChanged(HipaaConfigurationChangedEventArgs eventArgs)
        {
            // This handler takes no lock and does not check for disposal. The cast throws
            // InvalidCastException if the event carries another configuration type.
            ApplyHipaaConfiguration((HipaaConfiguration) eventArgs.HipaaConfiguration);
        }


        /// <summary>
        /// This is also called from inside the lock in OnPatientSelectionChanged; a C# lock can be
        /// re-entered by the same thread, so the nested lock does not block.
        /// </summary>
        private void OnPatientUpdated(IPatientModel? newPatientModel)
        {
            lock (_locker)
            {
                if (_isDisposed || _patient is null || Equals(_patient, newPatientModel))
                    return;

                IPatientModel? oldPatientModel = _patient;
                _patient = newPatientModel;

                UpdatePatientDetails(newPatientModel);

                // The patient image is reloaded only when Gender differs between the old and new
                // model.
                if (oldPatientModel?.Gender != _patient.Gender)
                    UpdatePatientImage(newPatientModel);

                var lastMediaSession = LastMediaSession.Value;
                // A session task that is still running, or a patient change reported by
                // HasPatientChanged, causes a reload. Otherwise the finished result is pointed at
                // the new model so it does not keep the old one.
                if ((lastMediaSession is not null && !lastMediaSession.IsCompleted) || HasPatientChanged(oldPatientModel))
                    UpdateLastMediaSession(newPatientModel);
                else if (LastMediaSession.Value is not null)
                    LastMediaSession.Value.Result.Patient = newPatientModel;

                var relatedMedia = RelatedMedia.Value;
                // The related media task follows the same rule as the last media session.
                if ((relatedMedia is not null && !relatedMedia.IsCompleted) || HasPatientChanged(oldPatientModel))
                    UpdateRelatedMedia(newPatientModel);
                else if (RelatedMedia.Value is not null)
                    RelatedMedia.Value.Result.Patient = newPatientModel;
            }
        }

        private void OnPatientImageChanged(PatientImageChangedEventArgs eventArgs)
        {
            lock (_locker)
            {
                if (_isDisposed)
                {
                    return;
                }

                var patient = _patient;
                if (patient is null)
                {
                    return;
                }

                if (patient.Guid == eventArgs.PatientGuid)
                {
                    UpdatePatientImage(patient);
                }
            }
        }

        private void OnMediaInsourced(MediaEvents.MediumEventArgument eventArgs)
        {
            lock (_locker)
            {
                if (_isDisposed || _patient is null)
                {
                    return;
                }
                
                if (eventArgs.PatientGuid == _patient.Guid)
                {
                    // The single inserted medium is wrapped in a one-element array to match
                    // ApplyAddedMedia.
                    ApplyAddedMedia(new[] { eventArgs.MediumGuid });
                }
            }
        }

        private void OnMediaHide(MediaEvents.MediaEventArgument eventArgs)
        {
            lock (_locker)
            {
                if (_isDisposed || _patient is null)
                {
                    return;
                }

                if (eventArgs.PatientGuid == _patient.Guid)
                {
                    ApplyRemovedMedia(eventArgs.MediaGuids);
                }
            }
        }

        private void OnMediaChanged(MediaEvents.MediumEventArgument eventArgs)
        {
            lock (_locker)
            {
                if (_isDisposed || _patient is null)
                {
                    return;
                }

                if (eventArgs.PatientGuid == _patient.Guid)
                {
                    // One changed medium makes the whole related media list reload, instead of
                    // updating that one item.
                    UpdateRelatedMedia(_patient);
                }
            }
        }
    }
}
