/*
 * Prepares the editor for one patient in a single asynchronous pass: it opens an edit session,
 * subscribes to user list changes, refreshes doctors and the patient image, then stores the close
 * callback and sets up commands. Because awaits use ConfigureAwait(false), the loaded notification
 * is sent back through the UI dispatcher before the view model is marked initialized.
 */
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using Application = System.Windows.Application;

namespace Evvovik.PatientManagement.ViewModel
{
    /// <summary>
    /// Interaction logic for the window to edit a patient's attributes
    /// </summary>
    public partial class PatientEditorViewModel : INotifyDataErrorInfo, INotifyPropertyChanged, IDisposable
    {
        #region methods

        #region initalization methods

        public async Task ApplyPatientAsync(
            IPatientModel patient,
            Action<IPatientModel> onClose)
        {
            _patientModel = patient;

            _patientEditModel = await _patientManagementModel.BeginEditAsync(patient).ConfigureAwait(continueOnCapturedContext: false);

            // The handler runs on a background thread, so doctor updates it triggers arrive off
            // the UI thread.
            await _eventSubscriptions
                .SubscribeAsync<UserListChangedEvent, UserListChangedEventArgs>(OnUserListChangedAsync,
                    default(CancellationToken), OwsThreadOption.BackgroundThread)
                .ConfigureAwait(false);

            // update available doctors
            await UpdateDoctorsAsync().ConfigureAwait(false);

            // load the patient image.
            PatientImage =
                await GetPatientImageAsync(patient).ConfigureAwait(continueOnCapturedContext: false);

            _closeAction = onClose;

            // Commands depend on whether a patient was supplied; a null patient gives false here.
            UpdateCommandHandlers(patient != null, true);

            var win = Application.Current;
            // Continuations may be on a thread-pool thread, so the loaded callback is invoked
            // synchronously on the UI dispatcher; it is skipped when Application.Current is null.
            win?.Dispatcher.Invoke(new Action(PatientEditorViewModelLoaded));

            // Set last, so initialization counts as done only after every step above has finished.
            IsInitialized = true;
        }

        #endregion

        #endregion
    }
}
