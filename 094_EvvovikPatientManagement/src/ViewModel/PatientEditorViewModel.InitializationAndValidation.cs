namespace Evvovik.PatientManagement.ViewModel;

using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Shell.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Async;
using VelnoLin.Tools.Data;
using VelnoLin.Tools.Extensions.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Evvovik.PatientManagement.Model;
using Evvovik.PatientManagement.Resources.Properties;

/// <summary>
/// ViewModel that belongs to the PatientTileView.
/// Its purpose is to provide the view and the corresponding functionality that allows to create or edit patients.
/// </summary>
public partial class PatientEditorViewModel : INotifyDataErrorInfo, INotifyPropertyChanged, IDisposable
{
    /// <summary>
    /// Gets the dummy image.
    /// </summary>
    /// <value>
    /// The dummy image.
    /// </value>
    public ImageSource DummyImage
    {
        get
        {
            try
            {
                // The placeholder image follows the gender: female, male, or unknown for any other
                // value.
                return this.Gender switch
                {
                    Sex.Female => (ImageSource)Application.Current.FindResource("iPatientFemale"),
                    Sex.Male => (ImageSource)Application.Current.FindResource("iPatientMale"),
                    _ => (ImageSource)Application.Current.FindResource("iPatientUnknown")
                };
            }
            catch (Exception ex)
            {
                this._logger.Error("Couldn't load dummy patient image.", ex);
                return null;
            }
        }
    }

    /// <summary>Occurs when the validation errors have changed for a property or for the entire object.</summary>
    /// <remarks>
    /// If the value of the <see cref="P:System.Collections.IEnumerable.GetErrors(System.String)" /> method for a property changes, this event must be raised.
    /// </remarks>
    public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged
    {
        add { ms += value; }
        remove { ms -= value; }
    }

    /// <summary>
    /// Occurs when [property changed].
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
        add { mt += value; }
        remove { mt -= value; }
    }

    /// <summary>
    /// Initializes the patient tile view model.
    /// </summary>
    /// <param name="patient">The patient.</param>
    /// <param name="onClose">The on close.</param>
    public async Task InitializeAsync(IPatientModel patient, Action<IPatientModel> onClose)
    {
        _logger ??= LogProvider.GetLogger(typeof(PatientEditorViewModel));

        // Re-initializing an editor that already holds an edit model closes the previous session
        // first, which releases its edit model and runs the close action.
        if (this.IsInitialized && _patientEditModel != null)
        {
            this.Close(patient);
        }

        this.IsInitialized = true;

        _closeAction = onClose;
        // The edit model is cleared before the branches below, so the null check in the first
        // branch always holds.
        _patientEditModel = null;

        try
        {
            // With no patient given, a new patient is created and edited. With an existing
            // patient, its edit instance is used instead. Both paths validate once so the initial
            // error state and the save button match the data; cancel is open from then on.
            if (_patientEditModel == null && patient == null)
            {
                _patientManagementModel = new PatientManagementModel();

                var newPatient = await _patientManagementModel.CreatePatientAsync();
                _patientModel = newPatient;
                _patientEditModel = newPatient.GetEditInstance();
                _patientEditModel.InitializeFrom(newPatient);

                this._validateOperation.Cancel();
                await this.ValidateAsync(_patientEditModel, CancellationToken.None);
            }
            else if (patient != null)
            {
                _patientManagementModel = new PatientManagementModel();

                _patientModel = patient;
                _patientEditModel = patient.GetEditInstance();
                _patientEditModel.InitializeFrom(patient);

                this._validateOperation.Cancel();
                await this.ValidateAsync(_patientEditModel, CancellationToken.None);
            }

            this.RunValidation();
            this.UpdateCommandHandlers(canCancel: true);
            this.UpdateCommandHandlers();
        }
        catch (Exception ex)
        {
            _logger.Error("Couldn't initialize patient editor model.", ex);
        }
    }

    /// <summary>
    /// Initializes this viewmodel for data import
    /// </summary>
    /// <param name="importInfo">Data on the patient to import</param>
    /// <param name="onClose">Action to exectue when finished.</param>
    public async Task InitializeAsync(PatientImportInfo importInfo, Action<IPatientModel> onClose)
    {
        _logger ??= LogProvider.GetLogger(typeof(PatientEditorViewModel));

        _closeAction = onClose;
        _patientEditModel = null;

        // Import leaves the editor uninitialized. The values are assigned through the public
        // properties, and no edit model is created here.
        this.IsInitialized = false;

        try
        {
            if (_patientEditModel == null && (PatientImportInfo?)importInfo != null)
            {
                this.Gender = importInfo.Sex;
                this.FirstName = importInfo.FirstName;
                this.LastName = importInfo.LastName;
                this.CardId = importInfo.CardId;
                // The birth date is handed over as text in day.month.year form, for example 2
                // March 1985 becomes "02.03.1985".
                this.BirthDate = importInfo.BirthDate?.ToString("dd.MM.yyyy");

                // Prepare business model for handling
                _patientManagementModel = new PatientManagementModel();
            }

            this.UpdateCommandHandlers();
        }
        catch (Exception ex)
        {
            _logger.Error("Couldn't initialize patient editor model for import.", ex);
        }
    }

    /// <summary>
    /// Releases all resources used by this instance.
    /// </summary>
    public void Dispose()
    {
        if (_patientEditModel != null)
        {
            _patientManagementModel.Dispose(_patientEditModel);
            _patientEditModel = null;
        }

        // Dispose waits for any running validation to finish before disposing the operation, so a
        // validation still in flight never runs against a disposed operation.
        _validateOperation.Wait(Timeout.Infinite);
        _validateOperation.Dispose();
        _eventSubscriptions.Dispose();
    }

    private void Close(IPatientModel patient)
    {
        // Stops any running validation before the edit model it works on is disposed.
        _validateOperation.Cancel();

        this.IsInitialized = false;

        _patientManagementModel.Dispose(_patientEditModel);
        _patientEditModel = null;

        _closeAction.Invoke(patient);
    }

    /// <summary>Gets the validation errors for a specified property or for the entire object.</summary>
    /// <returns>An <see cref="T:System.Collections.IEnumerable" /> collection of errors for the <paramref name="propertyName" />.-or-<see langword="null" />, when there are no validation errors for the specified <paramref name="propertyName" />.</returns>
    /// <param name="propertyName">The name of the property to retrive validation errors for. Or null or <see cref="F:System.String.Empty" />, to retrieve entity-level errors.</param>
    public IEnumerable GetErrors(string propertyName)
    {
        // Locks the same dictionary that ApplyImpediments locks. An entry holding an empty or null
        // string counts as no error.
        lock (_validationErrors)
        {
            if (_validationErrors.TryGetValue(propertyName, out var error))
            {
                if (string.IsNullOrEmpty(error))
                {
                    return null;
                }

                return new[] { error };
            }

            return null;
        }
    }

    /// <summary>
    /// Enables saving only when first and last name are present and at most 32 characters, and at
    /// least one of card ID or birth date is set. Either of those two alone is enough here,
    /// although ApplyImpediments reports each one separately as an error. The emptiness checks come
    /// before the length checks, so Length is never read on a null name.
    /// </summary>
    private void RunValidation()
    {
        if (string.IsNullOrEmpty(_patientEditModel.FirstName.Get()))
        {
            this.UpdateCommandHandlers(false);
        }
        else if (string.IsNullOrEmpty(_patientEditModel.LastName.Get()))
        {
            this.UpdateCommandHandlers(false);
        }
        else if (string.IsNullOrEmpty(_patientEditModel.CardId.Get()) && !_patientEditModel.BirthDate.Get().HasValue)
        {
            this.UpdateCommandHandlers(false);
        }
        else if (_patientEditModel.FirstName.Get().Length > 32)
        {
            this.UpdateCommandHandlers(false);
        }
        else if (_patientEditModel.LastName.Get().Length > 32)
        {
            this.UpdateCommandHandlers(false);
        }
        else
        {
            this.UpdateCommandHandlers(true);
        }
    }

    /// <summary>
    /// Cancels any pending validation before reporting the error, so a later validation result
    /// cannot overwrite it. Saving is disabled until validation runs again.
    /// </summary>
    private void SetValidationError(string property, string error)
    {
        _validateOperation.Cancel();

        this.RaiseError(property, error);
        this.UpdateCommandHandlers(false);
    }

    /// <summary>
    /// Asks the business model for the impediments of the patient built from the edit values.
    /// Returns true only when no errors remain.
    /// </summary>
    private async Task<bool> ValidateAsync(IPatientEditModel editModel, CancellationToken cancellationToken)
    {
        IPatientModel patientModel = await this._patientManagementModel.GetPatientAsync(editModel);

        ImpedimentSet impediments = await patientModel.GetImpedimentsAsync();

        if (cancellationToken.IsCancellationRequested)
        {
            return false;
        }

        this.ApplyImpediments(editModel, impediments);

        return !this.HasErrors;
    }

    /// <summary>
    /// Runs under the same lock as GetErrors, so the view never reads a partly updated error set.
    /// ErrorsChanged is raised once for the whole object at the end.
    /// </summary>
    private bool ApplyImpediments(IPatientEditModel editModel, ImpedimentSet impediments)
    {
        lock (_validationErrors)
        {
            if (string.IsNullOrEmpty(editModel.LastName.Get()))
            {
                this.RaiseError("LastName", Resources.IDS_DocManDemographicError_LastNameEmpty);
            }

            if (string.IsNullOrEmpty(editModel.FirstName.Get()))
            {
                this.RaiseError("FirstName", Resources.IDS_DocManDemographicError_FirstNameEmpty);
            }

            if (string.IsNullOrEmpty(editModel.CardId.Get()))
            {
                this.RaiseError("CardId", Resources.IDS_DocManDemographicError_CardIdEmpty);
            }

            if (!editModel.BirthDate.Get().HasValue)
            {
                this.RaiseError("BirthDate", Resources.IDS_DocmanDemographicErrBirthdateEmpty);
            }

            // A card ID already used by another patient always gets an error. The "in use" message
            // is added only when the user changed the card ID in this session.
            if (impediments.Contains(BasicPatientManagementImpediments.PatientCardIdNotUnique))
            {
                this.RaiseError("CardId", Resources.DoubleEntryCardID);

                if (((IChangeTrackerContainer)editModel.CardId).IsChanged)
                {
                    this.RaiseError("CardId", Resources.IDS_DocmanDemographicErrCardIdInUse);
                }
            }

            // For a duplicated patient, the global error is always set. Field-level marks go only
            // on the fields the user changed, so values that were loaded unchanged are not
            // flagged.
            if (impediments.Contains(BasicPatientManagementImpediments.PatientDuplicated))
            {
                this.RaiseGlobalError(Resources.IDS_DocmanDemographicErrorDuplicatedPatient);

                if (((IChangeTrackerContainer)editModel.FirstName).IsChanged)
                {
                    this.RaiseError("FirstName", Resources.DoubleEntry);
                }

                if (((IChangeTrackerContainer)editModel.LastName).IsChanged)
                {
                    this.RaiseError("LastName", Resources.DoubleEntry);
                }

                if (((IChangeTrackerContainer)editModel.BirthDate).IsChanged)
                {
                    this.RaiseError("BirthDate", Resources.DoubleEntry);
                }

                if (((IChangeTrackerContainer)editModel.CardId).IsChanged)
                {
                    this.RaiseError("BirthDate", Resources.DoubleEntry);
                }
            }

            this.RaiseErrorsChanged(null);

            return !this.HasErrors;
        }
    }
}
