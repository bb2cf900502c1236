/*
 * Prepares the patient editor for an imported patient and decides whether an edited patient may be
 * saved. Setup opens an edit session from the import data, subscribes to user-list changes, seeds
 * and refreshes the doctors, loads the image, enables commands, updates the view, validates and
 * only then marks the editor initialized. The save check fetches impediments from the management
 * model and applies them on the UI thread.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using IPatientModel = VelnoLin.Business.PatientManagement.Contracts.IPatientModel;

namespace Evvovik.PatientManagement.ViewModel
{
    public partial class PatientEditorViewModel : INotifyDataErrorInfo, INotifyPropertyChanged, IDisposable
    {
        private async Task SetupPatientEditHandlerAsync(PatientImportInfo importInfo, Action<IPatientModel> onClose)
        {
			_patientModel = null;
            var editModel = await _patientManagementModel.BeginEditAsync(importInfo).ConfigureAwait(false);
            _patientEditModel = editModel;

			await _eventSubscriptions.SubscribeAsync
			<UserListChangedEvent, UserListChangedEventArgs>(OnUserListChangedAsync, threadOption: OwsThreadOption.CurrentThread).ConfigureAwait(false);

            // Seeds the list with the attending doctor, if any, before the doctors are refreshed.
            if (_patientEditModel.AttendingDoctor.Get() != null)
            {
                _doctors.Add(new DoctorCollectionItemViewModel(_patientEditModel.AttendingDoctor.Get()));
			}

			await UpdateDoctorsAsync().ConfigureAwait(false);

            var patientImageAsync = await GetPatientImageAsync(importInfo.PatientImage).ConfigureAwait(false);

			PatientImage = patientImageAsync;
			_closeAction = onClose;

			UpdateCommandHandlers(isOperationExecutable: true);
			// After ConfigureAwait(false) this may run off the UI thread, so the view update goes
			// through the dispatcher; without an application it is skipped.
			Application.Current?.Dispatcher.Invoke(UpdateViewState);

			RunValidation();

			// Set last, so it reads true only once setup has finished.
			IsInitialized = true;
		}

        private async Task<bool> CheckSaveAsync(IPatientEditModel editModel, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var impediments = await _patientManagementModel.CanSavePatientAsync(editModel, cancellationToken).ConfigureAwait(false);

            cancellationToken.ThrowIfCancellationRequested();
            var result = false;

            // Invoke is synchronous, so result is set before it is returned; with no application
            // it stays false.
            Application.Current?.Dispatcher.Invoke(() =>
            {
                result = ApplyImpediments(editModel, impediments);
            });

            return result;
        }
    }
}
