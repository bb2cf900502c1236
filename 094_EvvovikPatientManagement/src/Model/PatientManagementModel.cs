using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Services.ReadWriteLockService.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Configuration.Contracts;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Order;
using Evvovik.PatientManagement.Contracts;
using Evvovik.PatientManagement.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Exposure;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.Sidexis.Business.Common.Device;
using Evvovik.Sidexis.Business.Common.MediaSession;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using IMediaSummaryContainer = VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types.IMediaSummaryContainer;

namespace Evvovik.PatientManagement.Model
{
  /// <summary>
  /// Screen model behind the patient list. Each public action has a Can... counterpart that returns
  /// impediments; the action calls it first and throws an ImpedimentException carrying those
  /// impediments when it fails.
  /// </summary>
  public partial class PatientManagementModel
  {
    readonly IConfirmMessageController _confirmMessageController;
    readonly IDeviceManager _deviceManager;
    readonly ILocker _locker;
    readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;
    readonly OpenPatientAndShowMediaWorkflow _openPatientAndShowMediaWorkflow;
    readonly IOrderManager _orderManager;
    readonly IOrderProcessor _orderProcessor;
    readonly IOwsCategorizedConfiguration _owsConfiguration;
    readonly Dictionary<IPatientEditModel, List<IDisposable>> _patientEditModelLocks;
    readonly IPatientManager _patientManager;
    readonly IPatientRegistrationManager _patientRegistrationManager;
    readonly RestoreSessionClientWorkflow _restoreSessionClientWorkflow;
    readonly PatientManagementUiInteractionService _uiInteractionService;
    readonly IViewsetQueryService _viewsetQueryService;
    readonly IWorkflowManager _workflowManager;

    /// <summary>
    /// Any role other than Client counts as a viewer.
    /// </summary>
    public bool IsViewer()
    {
      return RestRoleProvider.Role != OwsRestRole.OwsRestRoles.Client;
    }

    /// <summary>
    ///   Registers a patient specified by a guid for the caller.
    /// </summary>
    /// <param name = "patientGuid">The guid of the patient to be registered.</param>
    public void RegisterPatientAndShowTimeline(Guid patientGuid)
    {
      // The second argument is passed as true here and in every other patient lookup in this
      // class.
      var patient = _patientManager.TryGetPatient(patientGuid, true);
      if (patient == null)
      {
        throw new OwsElementNotFoundException(string.Format(
          "The patient with guid={0} cannot be found.",
          patientGuid));
      }

      RegisterPatientAndShowTimeline(patient);
    }

    /// <summary>
    ///   Registers a patient specified by an id for the caller.
    /// </summary>
    /// <param name = "patientId">The id of the patient to be registered.</param>
    public void RegisterPatientAndShowTimeline(int patientId)
    {
      var patient = _patientManager.TryGetPatient(patientId, true);
      if (patient == null)
      {
        throw new OwsElementNotFoundException(string.Format(
          "The patient with key={0} cannot be found.",
          patientId));
      }

      RegisterPatientAndShowTimeline(patient);
    }

    /// <summary>
    ///   Inquires whether a patient can be registered and its timeline shown.
    /// </summary>
    /// <param name="patient">The patient to determine the registration-ability for</param>
    /// <param name="impediments">The impediments collected</param>
    /// <returns>True, if the patient can be registered, else False.</returns>
    public bool CanRegisterAndShowTimeline(
      IPatientModel patient,
      out ImpedimentSet impediments)
    {
      if (patient == null)
      {
        impediments = new ImpedimentSet(BasicPatientManagementImpediments.NoPatient);
        return false;
      }

      if (patient.IsDeleted)
      {
        impediments = new ImpedimentSet(BasicPatientManagementImpediments.PatientIsDeleted);
        return false;
      }

      if (!_workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(
        new RegisterPatientPayload(patient.Guid)))
      {
        impediments = new ImpedimentSet(PatientManagementImpediments.WorkflowBlocked);
        return false;
      }

      impediments = new ImpedimentSet();
      return true;
    }

    public void RegisterPatientAndShowTimeline(IPatientModel patient)
    {
      if (!CanRegisterAndShowTimeline(patient, out var impediments))
      {
        throw new ImpedimentException("Cannot perform workflow", impediments);
      }

      // The active step is captured before registration because performing the registration step
      // replaces it; it is needed to return there on cancel.
      var registerPatientWorkflow = _workflowManager.ActiveWorkflowStep;
      var payload = new RegisterPatientPayload(patient.Guid);
      _workflowManager.PerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(payload);
      if (payload.Cancel)
      {
        // If registration was cancelled, the step that was active before is performed again so the
        // workflow returns to where the user was instead of staying on the registration step.
        if (registerPatientWorkflow != null && registerPatientWorkflow.CanPerform())
        {
          _workflowManager.PerformWorkflowStep(registerPatientWorkflow);
        }

        return;
      }

      // Media selection only follows a registration that was not cancelled by a workflow
      // participant.
      _workflowManager.PerformWorkflowStep<MediaSelectionWorkflowStep>();
    }

    /// <summary>
    ///   Inquires whether a patient can open the exposure phase.
    /// </summary>
    /// <param name="patient">The patient to determine the exposure-phase-obtain-ability for</param>
    /// <param name="impediments">The impediments collected</param>
    /// <returns>True, if the patient can register and connect to a device, else False.</returns>
    public bool CanRegisterAndShowExposurePhase(
      IPatientModel patient,
      out ImpedimentSet impediments)
    {
      if (patient == null)
      {
        impediments = new ImpedimentSet(BasicPatientManagementImpediments.NoPatient);
        return false;
      }

      if (patient.IsDeleted)
      {
        impediments = new ImpedimentSet(BasicPatientManagementImpediments.PatientIsDeleted);
        return false;
      }

      if (!_workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(
        new RegisterPatientPayload(patient.Guid)))
      {
        impediments = new ImpedimentSet(PatientManagementImpediments.WorkflowBlocked);
        return false;
      }

      impediments = new ImpedimentSet();
      return true;
    }

    /// <summary>
    ///   Registers a patient and uses a shortcut
    /// </summary>
    /// <param name="patient">The patient to be registered.</param>
    public void RegisterAndUseShortcut(IPatientModel patient)
    {
      if (!CanRegisterAndShowExposurePhase(patient, out var impediments))
      {
        throw new ImpedimentException("Cannot perform workflow", impediments);
      }

      var shortcutConfig = _owsConfiguration.LoadStationSpecificConfigurationFor<ShortcutConfiguration>();

      // The shortcut is refused unless some viewset template's associated descriptor has the
      // configured logical name; without this check the order below would be built from a template
      // the viewer cannot show.
      if (!_viewsetQueryService.GetAllViewsetTemplates()
        .Any(item => _mediaBaseDescriptorManager.GetByLogicalName(item.AssociatedMediaDescriptorName).LogicalName == shortcutConfig.TemplateLogicalName))
      {
        _confirmMessageController.Show(new ConfirmMessage(Resources.Properties.Resources.TemplateForShortcutUnavailableMessage));
        return;
      }

      IDeviceModel ioDevice;
      // The device list is read inside a device manager context, which is disposed right after the
      // lookup; only devices exposing a Uid can match the configured one.
      using (var deviceManagerContext = new DeviceManagerContext(_deviceManager))
      {
        ioDevice = _deviceManager.ExistingDeviceModels.OfType<IDeviceModelWithVersion>()
          .FirstOrDefault(dm => dm.Uid == shortcutConfig.DeviceUid);
      }

      if (ioDevice == null)
      {
        _confirmMessageController.Show(new ConfirmMessage(Resources.Properties.Resources.DeviceForShortcutUnavailableMessage));
        return;
      }

      // The order is created and saved before the availability check because the device decides
      // readiness against a concrete order; if the device is not ready, the saved temporary order
      // is left as it is.
      var templateDescriptor = GetOrderDescriptorFromIoShortcut(shortcutConfig);
      var deviceUid = shortcutConfig.DeviceUid;
      var order = CreateIoShortcutOrder(patient, templateDescriptor);

      if (!ioDevice.CheckAvailability(order))
      {
        _confirmMessageController.Show(new ConfirmMessage(Resources.Properties.Resources.DeviceForShortcutNotReadyMessage));
        return;
      }

      // Patient registration happens only after template, device and readiness checks pass, so a
      // failed shortcut never changes the registered patient.
      var registerPatientWorkflow = _workflowManager.ActiveWorkflowStep;
      var payload = new RegisterPatientPayload(patient.Guid);
      _workflowManager.PerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(payload);
      if (payload.Cancel)
      {
        if (registerPatientWorkflow != null && registerPatientWorkflow.CanPerform())
        {
          _workflowManager.PerformWorkflowStep(registerPatientWorkflow);
        }

        return;
      }

      // The filter restricts processing to the configured device, so another device able to take
      // the same order is never chosen.
      _orderProcessor.ProcessOrderSafe(order, false,
        deviceModel => (deviceModel as IDeviceModelWithVersion)?.Uid == deviceUid);
    }

    /// <summary>
    ///   Registers the selected patient for the caller.
    /// </summary>
    /// <param name="patient">The patient to be registered.</param>
    public void RegisterAndShowExposurePhase(
      IPatientModel patient)
    {
      if (!CanRegisterAndShowExposurePhase(patient, out var impediments))
      {
        throw new ImpedimentException("Cannot perform workflow", impediments);
      }

      var registerPatientWorkflow = _workflowManager.ActiveWorkflowStep;
      var payload = new RegisterPatientPayload(patient.Guid);
      _workflowManager.PerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(payload);

      if (payload.Cancel)
      {
        if (registerPatientWorkflow != null && registerPatientWorkflow.CanPerform())
        {
          _workflowManager.PerformWorkflowStep(registerPatientWorkflow);
        }

        return;
      }

      _workflowManager.PerformWorkflowStep<DeviceSelectionWorkflowStep>();
    }

    public async Task DeletePatientAsync(
      IPatientModel patient,
      CancellationToken cancellationToken = default(CancellationToken))
    {
      if (!CanDeletePatient(patient, out var impediments))
      {
        throw new ImpedimentException("Deletion of patient not allowed", impediments);
      }

      // Deletion happens only after the user confirms; a declined confirmation ends the call
      // silently without an exception.
      if (await _uiInteractionService.RequestForDeletionConfirmationAsync(patient, cancellationToken).ConfigureAwait(false))
      {
        await _patientManager.DeletePatientAsync(patient, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    ///   Un-deletes a patient via the patient manager.
    /// </summary>
    /// <param name="patient">The patient to un-delete.</param>
    public void UnDeletePatient(
      IPatientModel patient)
    {
      if (!CanUnDeletePatient(patient, out var impediments))
      {
        throw new ImpedimentException("Un-Deletion of patient not allowed", impediments);
      }

      _patientManager.UndeletePatient(patient);
    }

    /// <summary>
    ///   Inquires whether a patient is delete-able.
    /// </summary>
    /// <param name="patient">The patient to determine the delete-ability for</param>
    /// <param name="impediments">The impediments collected</param>
    /// <returns>True, if the patient can be deleted, else False.</returns>
    public bool CanDeletePatient(
      IPatientModel patient,
      out ImpedimentSet impediments)
    {
      if (patient == null)
      {
        impediments = new ImpedimentSet(BasicPatientManagementImpediments.NoPatient);
        return false;
      }

      // If the patient is the registered patient, it cannot be deleted
      var registeredPatientGuid = _patientRegistrationManager.RegisteredPatient?.Guid;
      if (registeredPatientGuid != null &&
          registeredPatientGuid == patient.Guid)
      {
        impediments = new ImpedimentSet(PatientManagementImpediments.PatientIsRegistered);
        return false;
      }

      return _patientManager.CanDelete(patient, out impediments);
    }

    /// <summary>
    ///   Inquires whether a patient can be un-deleted.
    /// </summary>
    /// <param name="patient">The patient to determine the un-deletion-ability for</param>
    /// <param name="impediments">The impediments collected</param>
    /// <returns>True, if the patient can be undeleted, else False.</returns>
    public bool CanUnDeletePatient(
      IPatientModel patient,
      out ImpedimentSet impediments)
    {
      // Null handling is left to the patient manager; unlike the other checks there is no local
      // NoPatient impediment.
      return _patientManager.CanUndelete(patient, out impediments);
    }

    /// <summary>
    ///   Inquires whether the media can be displayed.
    /// </summary>
    /// <param name="patient">The patient context for the media.</param>
    /// <param name="media">The media to display.</param>
    /// <param name="impediments">The impediments collected</param>
    /// <returns>True, if the media can be shown, else False</returns>
    public bool CanShowMedia(
      IPatientModel patient,
      IMediaSummaryContainer media,
      out ImpedimentSet impediments)
    {
      // Patient and media problems are collected together, so one result can report both a missing
      // patient and missing media.
      impediments = new ImpedimentSet();

      if (patient == null)
      {
        impediments.Add(BasicPatientManagementImpediments.NoPatient);
      }
      else if (patient.IsDeleted)
      {
        impediments.Add(BasicPatientManagementImpediments.PatientIsDeleted);
      }

      if (media == null)
      {
        impediments.Add(PatientManagementImpediments.NoMedia);
      }
      else if (media.Info.Guid == Guid.Empty)
      {
        impediments.Add(PatientManagementImpediments.NoMedia);
      }
      else if (!media.GetLoadCapabilityInfo().IsLoadable)
      {
        impediments.Add(PatientManagementImpediments.MediaNotLoadable);
      }
      else if (!_openPatientAndShowMediaWorkflow.CanExecute(new DisplayMediaPayload(new List<IMediaSummaryContainer> { media })))
      {
        impediments.Add(PatientManagementImpediments.WorkflowBlocked);
      }

      return impediments.IsEmpty();
    }

    /// <summary>
    ///   Applies the navigation mode: shows media
    /// </summary>
    /// <param name="patient">The patient presented in the client</param>
    /// <param name="media">The media to be shown</param>
    public void ShowMedia(
      IPatientModel patient,
      IMediaSummaryContainer media)
    {
      if (!CanShowMedia(patient, media, out var impediments))
      {
        throw new ImpedimentException("Cannot show media.", impediments);
      }

      _openPatientAndShowMediaWorkflow.Execute(new DisplayMediaPayload(new List<IMediaSummaryContainer> { media }));
    }

    /// <summary>
    ///   Checks, whether an order can be created.
    /// </summary>
    /// <param name="patient">The patient in concern</param>
    /// <param name="media">The media in concern</param>
    /// <param name="impediments">The impediments collected</param>
    /// <returns>True, if the order can be created.</returns>
    public bool CanCreateOrder(
      IPatientModel patient,
      IMediaBaseDescriptorModel media,
      out ImpedimentSet impediments)
    {
      // No condition is checked, so this always returns true with an empty set.
      impediments = new ImpedimentSet();
      return impediments.IsEmpty();
    }

    /// <summary>
    ///   Creates an order in the IO system
    /// </summary>
    /// <param name="patient">The patient to order the media for.</param>
    /// <param name="media">The media to be ordered.</param>
    public void CreateOrder(
      IPatientModel patient,
      IMediaBaseDescriptorModel media)
    {
      if (!CanCreateOrder(patient, media, out var impediments))
      {
        throw new ImpedimentException("Cannot create order.", impediments);
      }

      // Orders created here are saved before processing, unlike the shortcut order, which uses
      // temporary execution mode.
      var order = _orderManager.CreateOrderModel(patient, media, OrderExecutionMode.Saved);
      _orderManager.SaveOrder(order);
      _orderProcessor.ProcessOrderSafe(order, true);
    }

    /// <summary>
    ///   Inquires whether a session can be restored.
    /// </summary>
    /// <param name="patient">The currently selected patient</param>
    /// <param name="session">The session to be restored.</param>
    /// <param name="impediments">The impediments collected</param>
    /// <returns>True, if the session can be restored, else False.</returns>
    public bool CanRestoreSession(
      IPatientModel patient,
      MediaSessionSummary session,
      out ImpedimentSet impediments)
    {
      // The session argument is not examined; only the patient and the registration workflow
      // decide.
      impediments = new ImpedimentSet();

      if (patient == null)
      {
        impediments.Add(BasicPatientManagementImpediments.NoPatient);
      }
      else if (patient.IsDeleted)
      {
        impediments.Add(BasicPatientManagementImpediments.PatientIsDeleted);
      }
      else if (!_workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(
        new RegisterPatientPayload(patient.Guid)))
      {
        impediments.Add(PatientManagementImpediments.WorkflowBlocked);
      }

      return impediments.IsEmpty();
    }

    /// <summary>
    ///   Restores the session with the given guid.
    /// </summary>
    /// <param name="patient">The currently selected patient</param>
    /// <param name="session">The session summary of the session</param>
    public void RestoreSession(
      IPatientModel patient,
      MediaSessionSummary session)
    {
      if (!CanRestoreSession(patient, session, out var impediments))
      {
        throw new ImpedimentException("Cannot restore session.", impediments);
      }

      _restoreSessionClientWorkflow.RestoreSession(session);
    }

    /// <summary>
    ///   Determines the edit-ability of a specified patient for the specified session.
    /// </summary>
    /// <param name="patient">The patient in concern.</param>
    /// <param name="impediments">The impediments collected</param>
    /// <returns>True, if the patient is edit-able by the specified session, else False.</returns>
    public bool CanEditPatient(
      IPatientModel patient,
      out ImpedimentSet impediments)
    {
      impediments = new ImpedimentSet();

      // A null patient yields no impediments, so editing is allowed for a new patient.
      if (patient != null)
      {
        if (patient.IsDeleted)
        {
          impediments.Add(BasicPatientManagementImpediments.PatientIsDeleted);
        }

        if (patient.IsCardIdExternal)
        {
          impediments.Add(BasicPatientManagementImpediments.PatientIsExternal);
        }

        // This only probes the write lock; the lock itself is acquired in BeginEditAsync.
        if (!_locker.CanAcquire(patient.Guid, LockLevel.Write))
        {
          impediments.Add(BasicPatientManagementImpediments.PatientIsLocked);
        }
      }

      return impediments.IsEmpty();
    }

    /// <summary>
    ///   Begins the edition of a patient.
    /// </summary>
    /// <param name="patient">The patient to be edited.</param>
    /// <returns>IPatientEditModel.</returns>
    public async Task<IPatientEditModel> BeginEditAsync(
      IPatientModel patient)
    {
      // Locks are gathered first so the catch block can release whatever was acquired if a later
      // step throws.
      var locks = new List<IDisposable>();

      try
      {
        // Workflow stays disabled for the whole edit; EndEdit re-enables it, and the catch
        // re-enables it if beginning the edit fails.
        _workflowManager.DisableWorkflow();
        if (patient != null)
        {
          var lockRequest = new LockRequest(
            patient.Guid,
            LockLevel.Write,
            LockType.OwnByCurrentClient,
            null);
          // A null patient is edited without any lock, leaving an empty lock list stored for the
          // edit model.
          locks.Add(await _locker.AcquireAsync(lockRequest).ConfigureAwait(false));
        }
        var editModel = _patientManager.GetEditModel(patient);

        lock (_patientEditModelLocks)
        {
          // Dictionary.Add throws if this edit model is already being edited; the catch then
          // releases the new lock and re-enables workflow.
          _patientEditModelLocks.Add(editModel, locks);
        }

        return editModel;
      }
      catch
      {
        foreach (var @lock in locks)
        {
          @lock.Dispose();
        }
        _workflowManager.EnableWorkflow();
        throw;
      }
    }

    /// <summary>
    ///   Begins the edition of a patient that is imported into the system, e.g. from a DICOM datset.
    /// </summary>
    /// <param name="importInfo">The import information.</param>
    /// <returns>The edit model.</returns>
    public Task<IPatientEditModel> BeginEditAsync(
      PatientImportInfo importInfo)
    {
      // The list stays empty because imported patients are not locked; it is stored so EndEdit
      // handles both kinds of edit the same way.
      var locks = new List<IDisposable>();

      try
      {
        _workflowManager.DisableWorkflow();
        var editModel = _patientManager.GetOrCreateFromImportInfo(importInfo);

        lock (_patientEditModelLocks)
        {
          _patientEditModelLocks.Add(editModel, locks);
        }

        return Task.FromResult(editModel);
      }
      catch
      {
        foreach (var @lock in locks)
        {
          @lock.Dispose();
        }
        _workflowManager.EnableWorkflow();
        throw;
      }
    }

    /// <summary>
    ///   Ends the edition of a patient.
    /// </summary>
    /// <param name="editModel">The patient-edit-model to end editing of.</param>
    public void EndEdit(
      IPatientEditModel editModel)
    {
      // An unknown edit model releases nothing, but workflow is still re-enabled below.
      lock (_patientEditModelLocks)
      {
        if (_patientEditModelLocks.TryGetValue(editModel, out var locks))
        {
          foreach (var @lock in locks)
          {
            @lock.Dispose();
          }
          _patientEditModelLocks.Remove(editModel);
        }
      }

      // Workflow is enabled on every call, including for an edit model that was never registered
      // or already ended.
      _workflowManager.EnableWorkflow();
    }

    /// <summary>
    ///   Checks the ambiguity of a patient against other patients in the system, given
    ///   a dictionary containing the information what criterias the patient is shown in the UI.
    /// </summary>
    /// <param name="patient">The patient to check for ambiguity</param>
    /// <param name="shownCriteria">The criterias shown in the UI.</param>
    /// <param name="cancellationToken">Cancellation token for async operation</param>
    /// <returns>True, if the patient is ambiguous, else False</returns>
    public async Task<bool> IsAmbiguousAsync(
      IPatientModel patient,
      IReadOnlyDictionary<string, bool> shownCriteria,
      CancellationToken cancellationToken)
    {
      // Local Method inquiring whether a criteria is shown and must be selected
      bool IsCriteriaMustBeSelected(string criteria)
      {
        // A criterion absent from the dictionary counts as not shown.
        return shownCriteria.TryGetValue(criteria, out var isSelected) && isSelected;
      }

      if (patient == null)
      {
        return false;
      }

      // A shown, non-empty card id identifies the patient uniquely, so no search is done.
      if (IsCriteriaMustBeSelected("CardId") && !string.IsNullOrEmpty(patient.CardId))
      {
        return false;
      }

      // With none of the name or birth date criteria shown, nothing can tell patients apart, so
      // the patient is treated as ambiguous.
      if (!IsCriteriaMustBeSelected("FirstName") &&
          !IsCriteriaMustBeSelected("LastName") &&
          !IsCriteriaMustBeSelected("BirthDate"))
      {
        return true;
      }

      // Only criteria that are shown and have a value go into the query; if all shown values are
      // empty the query has no entries.
      var query = new AndQueryList();

      if (IsCriteriaMustBeSelected("FirstName"))
      {
        if (!string.IsNullOrEmpty(patient.FirstName))
        {
          query.AddQueryEntry("FirstName", patient.FirstName);
        }
      }

      if (IsCriteriaMustBeSelected("LastName"))
      {
        if (!string.IsNullOrEmpty(patient.LastName))
        {
          query.AddQueryEntry("LastName", patient.LastName);
        }
      }

      if (IsCriteriaMustBeSelected("BirthDate"))
      {
        if (patient.BirthDate != null)
        {
          query.AddQueryEntry("BirthDate", patient.BirthDate);
        }
      }

      // The count includes the patient itself; for example, a count of 2 means one other patient
      // matches the shown data.
      var patientCount = await _patientManager.GetPatientCountAsync(query, cancellationToken).ConfigureAwait(false);

      // Check if alternatives exist
      return patientCount > 1;
    }

    /// <summary>
    ///   Inquires whether a patient can be saved.
    /// </summary>
    /// <param name="editModel">The editing context to determine the savability for</param>
    /// <param name="cancellationToken">The cancellation token used to cancel the task</param>
    /// <returns>The impediments preventing the patient from being saved.</returns>
    public Task<ImpedimentSet> CanSavePatientAsync(
      IPatientEditModel editModel,
      CancellationToken cancellationToken)
    {
      return _patientManager.CanCreateOrUpdateAsync(editModel, cancellationToken);
    }

    /// <summary>
    ///   Saves a new or changes of an existing patient.
    /// </summary>
    /// <param name="editModel">The patient create/update request.</param>
    /// <param name="cancellationToken">The cancellation token used to cancel the task</param>
    /// <returns>The patient actually created or updated.</returns>
    public Task<IPatientModel> SavePatientAsync(
      IPatientEditModel editModel,
      CancellationToken cancellationToken = default(CancellationToken))
    {
      return _patientManager.CreateOrUpdateAsync(editModel, cancellationToken);
    }

    /// <summary>
    ///   Determines whether a patient with the provided guid exists.
    /// </summary>
    /// <param name="patientGuid">The guid of the patient to determine the existence for.</param>
    /// <param name="cancellationToken">The cancellation token used to cancel the task</param>
    /// <returns>A task whose result is the patient, or null if it does not exist.</returns>
    public Task<IPatientModel> TryGetPatientAsync(Guid patientGuid, CancellationToken cancellationToken)
    {
      return _patientManager.TryGetPatientAsync(patientGuid, true, cancellationToken);
    }

    /// <summary>
    ///   Determines whether a patient with the provided guid exists.
    /// </summary>
    /// <param name="patientGuid">The guid of the patient to determine the existence for.</param>
    /// <returns>The patient, or null if it does not exist.</returns>
    public IPatientModel TryGetPatient(Guid patientGuid)
    {
      return _patientManager.TryGetPatient(patientGuid, true);
    }

    /// <summary>
    /// Creates the shortcut order.
    /// </summary>
    /// <param name="patient">The patient.</param>
    /// <param name="mediaBaseDescriptor">The template reference.</param>
    /// <returns>IOrderModel.</returns>
    private IOrderModel CreateIoShortcutOrder(IPatientModel patient, IMediaBaseDescriptorModel mediaBaseDescriptor)
    {
      // Shortcut orders use temporary execution mode and are marked with shortcut scan mode before
      // being saved.
      var order = _orderManager.CreateOrderModel(patient, mediaBaseDescriptor, OrderExecutionMode.Temporary);
      order.ScanMode = ScanMode.ShortcutMode;

      _orderManager.SaveOrder(order);
      return order;
    }

    /// <summary>
    /// Gets the media base descriptor based on the ioshortcut template
    /// </summary>
    /// <param name="configuration">The configuration.</param>
    /// <returns>IMediaBaseDescriptorModel.</returns>
    private IMediaBaseDescriptorModel GetOrderDescriptorFromIoShortcut(ShortcutConfiguration configuration)
    {
      string templateDescriptorName;
      templateDescriptorName = configuration.TemplateLogicalName;
      return _mediaBaseDescriptorManager.GetByLogicalName(templateDescriptorName);
    }
  }
}
