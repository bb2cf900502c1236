/*
 * Saves the edited patient inside a protected UI execution: it sets busy flags, clears earlier
 * errors, validates the captured edit model, then saves it and passes the result to Close, or
 * applies rejection impediments to the editor instead.
 */
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Contracts;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.PatientManagement.ViewModel
{
    /// <summary>
    /// Manages Details about a Patient.
    /// </summary>
    public partial class PatientEditorViewModel : INotifyDataErrorInfo, INotifyPropertyChanged, IDisposable
    {
        #region public Members

        /// <summary>
        ///     Saves the patient.
        /// </summary>
        async void SaveAsync()
        {
            // ensure editModel is the latest version
            var editModel = _patientEditModel;
            // The token ct supplied here reaches both validation and saving.
            await _uiInteractionService.ExecuteProtectedAsync(async ct =>
            {
                try
                {
                    IsSaving = true;
                    IsBusy = true;
                    ClearErrors();
                    RaiseGlobalError(null);
                    // Saving happens only when validation returns true.
                    if (await _validateOperation.ExecuteAsync(async _ =>
                    {
                        return await ValidateAsync(editModel, _).ConfigureAwait(false);
                    }, 250, ct).ConfigureAwait(false))
                    {
                        try
                        {
                            var patient = await _patientManagementModel.SavePatientAsync(editModel, ct).ConfigureAwait(false);
                            Close(patient);
                        }
                        catch (ImpedimentException ex)
                        {
                            // Only ImpedimentException is handled here; any other exception leaves
                            // this method.
                            ApplyImpediments(editModel, ex.Impediments);
                        }
                    }
                }
                finally
                {
                    // Resetting in finally clears the flags even after failed validation,
                    // cancellation or an exception.
                    IsSaving = false;
                    IsBusy = false;
                }
            }, _patientModel, default(CancellationToken)).ConfigureAwait(false);
        }

        #endregion public Members
    }
}
