using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools.Extensions.Patient;

namespace Evvovik.PatientManagement.Model
{
  public partial class PatientManagementModel
  {
    /// <summary>
    /// The model the container built last (the module registers it as a singleton); a model
    /// created without arguments acts through its managers and workflows.
    /// </summary>
    static volatile PatientManagementModel s_registered;

    /// <summary>
    /// The patient each edit instance was taken from (see <see cref="PatientModelEditExtensions.GetEditInstance"/>).
    /// </summary>
    static readonly ConditionalWeakTable<IPatientEditModel, IPatientModel> s_editSources = new ConditionalWeakTable<IPatientEditModel, IPatientModel>();

    /// <summary>
    /// A model acting through the same managers and workflows as the one the module registered,
    /// with its own set of edit models.
    /// </summary>
    public PatientManagementModel()
      : this(GetRegistered())
    {
    }

    PatientManagementModel(PatientManagementModel registered)
      : this(
        registered._patientManager,
        registered._patientRegistrationManager,
        registered._orderManager,
        registered._orderProcessor,
        registered._workflowManager,
        registered._locker,
        registered._deviceManager,
        registered._mediaBaseDescriptorManager,
        registered._viewsetQueryService,
        registered._owsConfiguration,
        registered._confirmMessageController,
        registered._openPatientAndShowMediaWorkflow,
        registered._restoreSessionClientWorkflow,
        registered._uiInteractionService)
    {
    }

    /// <summary>
    /// The patient manager of the registered model.
    /// </summary>
    internal static IPatientManager RegisteredPatientManager => GetRegistered()._patientManager;

    /// <summary>
    /// Creates a new patient that is not stored yet (its Guid is empty until it is saved).
    /// </summary>
    public Task<IPatientModel> CreatePatientAsync()
    {
      return Task.Run(() => _patientManager.CreatePatientModel(new PatientInfo(null, null, null, null, false)));
    }

    /// <summary>
    /// The patient as it would be stored with the values of the edit model: a copy of the patient
    /// the edit model was taken from (so it keeps that patient's Guid), or a new patient, carrying
    /// the edited values. The stored patient itself is not changed.
    /// </summary>
    public Task<IPatientModel> GetPatientAsync(IPatientEditModel editModel)
    {
      if (editModel == null) throw new ArgumentNullException(nameof(editModel));

      return Task.Run(() =>
      {
        var source = TryGetEditSource(editModel);
        var patient = source is IPatientModelInternal stored
          ? stored.Clone()
          : _patientManager.CreatePatientModel(new PatientInfo(null, null, null, null, false));
        if (source != null && patient.Guid != source.Guid)
        {
          patient.Guid = source.Guid;
        }

        ApplyValues(editModel, patient);
        return patient;
      });
    }

    /// <summary>
    /// Releases an edit model: one begun with <see cref="BeginEditAsync(IPatientModel)"/> is ended
    /// (its locks released, workflow enabled again); any other one is only forgotten.
    /// </summary>
    public void Dispose(IPatientEditModel editModel)
    {
      if (editModel == null)
      {
        return;
      }

      bool begun;
      lock (_patientEditModelLocks)
      {
        begun = _patientEditModelLocks.ContainsKey(editModel);
      }

      if (begun)
      {
        EndEdit(editModel);
      }

      s_editSources.Remove(editModel);
    }

    /// <summary>
    /// Remembers the patient an edit instance was taken from.
    /// </summary>
    internal static void SetEditSource(IPatientEditModel editModel, IPatientModel patient)
    {
      s_editSources.Remove(editModel);
      if (patient != null)
      {
        s_editSources.Add(editModel, patient);
      }
    }

    /// <summary>
    /// The patient the edit instance was taken from; null if unknown.
    /// </summary>
    internal static IPatientModel TryGetEditSource(IPatientEditModel editModel)
    {
      return editModel != null && s_editSources.TryGetValue(editModel, out var patient) ? patient : null;
    }

    /// <summary>
    /// Writes the edited values onto the patient model.
    /// </summary>
    internal static void ApplyValues(IPatientEditModel editModel, IPatientModel patient)
    {
      patient.FirstName = editModel.FirstName.Get();
      patient.LastName = editModel.LastName.Get();
      patient.BirthDate = editModel.BirthDate.Get();
      patient.CardId = editModel.CardId.Get();
      patient.IsCardIdExternal = editModel.IsCardIdExternal.Get();
      patient.Sex = editModel.Gender.Get();
      patient.Birthplace = editModel.BirthPlace.Get();
      patient.InsuranceNumber = editModel.InsuranceNumber.Get();
    }

    static PatientManagementModel GetRegistered()
    {
      return s_registered
             ?? throw new InvalidOperationException("No patient management model has been built by the container yet.");
    }
  }
}
