/*
 * Drives the patient management screen. It exposes UI commands for creating, editing, deleting,
 * restoring and registering patients, and keeps the selected, current and edited patient as
 * properties. Editing runs through an open/close pair that disables the workflow and attaches this
 * model as a patient-closing stakeholder. For existing patients it also takes a read lock and
 * freezes a snapshot, so SavePatient can detect changes made at another station. Deletion and
 * undeletion check locks held by other clients, and deletion either logs out the registered
 * patient or asks for the administrator password. Failures are logged and shown as confirm-message
 * events or option dialogs, with placeholder text for missing patient fields.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.Model.Contracts.Configuration.PatientManagement;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Notifications;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Fundamentals.UI.Controls.Dialog;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Resources.Properties;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Resources.Properties;
using VelnoLin.Tools;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Patient;
using VelnoLin.Tools.Types;
using Evvovik.Business.PatientManagement.Contracts;
using Evvovik.PatientManagement.Resources.Properties;
using Evvovik.Presentation.PatientManagement.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.CommonEvents;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;
using static Evvovik.Sidexis.Business.Common.Contracts.Events.ConfigurationSaveEvents;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Option = VelnoLin.Shell.Contracts.Dialog.Option;

namespace Evvovik.Business.PatientManagement
{
    public sealed partial class PatientManagementModel : NotifyPropertyChangedBase, IPatientManagementModel
    {
        /// <summary>
        /// Pack URIs of the icons shown on the Yes and No options of the deletion password dialog
        /// built in ValidateAdminPrivileges.
        /// </summary>
        private const string ICON_APPLY_URI_STRING = @"pack://application:,,,/VelnoLin.Resources;component/Icons/IconApply.png";
        private const string ICON_CANCEL_URI_STRING = @"pack://application:,,,/VelnoLin.Resources;component/Icons/IconCancel.png";

        private readonly IPatientManager _patientManager;
        private readonly IOwsEventAggregator _eventAggregator;
        private readonly ILayoutManager _layoutManager;
        private readonly IPatientManagement _patientManagement;
        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly ISaveSessionInteractionHandler _saveSessionInteractionHandler;
        private readonly IWorkflowManager _workflowManager;
        private readonly ILogger _logger;
        /// <summary>
        /// Separate logger obtained by name, used only for the deletion and restore records, which
        /// carry the patient GUID and anonymized names.
        /// </summary>
        private readonly ILogger _deletionLogger;
        private readonly ILocker _locker;
        private readonly IPatientClosable _patientClosable;
        private readonly IDialogService _dialogService;
        private readonly IUserManager _userManager;
        private readonly IHipaaConfigurationGateway _hipaaConfigurationGateway;
        /// <summary>
        /// Created lazily by GetPatientManagementView on first use and reused for every later
        /// registration with the layout manager.
        /// </summary>
        private LayoutableView _patientManagementView;
        /// <summary>
        /// Patient copy shown in the editor. It is set by the new and edit commands and cleared by
        /// FinishPatientEdit and by a successful new-patient save; a Guid of Guid.Empty marks a
        /// patient not yet stored.
        /// </summary>
        private IPatientModel _editPatient;
        private IPatientModel _currentPatient;
        private bool _isInEditState;
        /// <summary>
        /// Holds the stored patient's field values captured when an edit starts; SaveEditPatient
        /// compares the freshly reloaded record against it to detect edits made elsewhere.
        /// </summary>
        private VelnoLin.Tools.Comparer<PatientDto> _editPatientComparer;
        /// <summary>
        /// Objection handed out by CanCloseQuery, created once with empty text in the constructor.
        /// </summary>
        private QueryObjection _inEditModeResponse;
        private IPatientModel _selectedPatient;
        /// <summary>
        /// Subscription handle for configuration change notifications, released in Dispose(bool).
        /// </summary>
        private IDisposable _hipaaSettingsChangedCallBackHandle;
        /// <summary>
        /// Guards Dispose(bool) so the subscription handle is disposed at most once, whether the
        /// call comes from Dispose or from the finalizer.
        /// </summary>
        private bool _isDisposed;

        public PatientManagementModel(ILayoutManager layoutManager, IPatientManagement patientManagement, IMediaSessionManager mediaSessionManager, ISaveSessionInteractionHandler saveSessionInteractionHandler, IOwsEventAggregator eventAggregator, ILoggerService loggerService, ILocker locker, IPatientManager patientManager, IWorkflowManager workflowManager, IPatientClosable patientClosable, IDialogService dialogService, IUserManager userManager, INotificationReceiver notificationReceiver, IHipaaConfigurationGateway hipaaConfigurationGateway)
        {
            _workflowManager = workflowManager;
            _layoutManager = layoutManager;
            _patientManagement = patientManagement;
            _mediaSessionManager = mediaSessionManager;
            _saveSessionInteractionHandler = saveSessionInteractionHandler;
            _eventAggregator = eventAggregator;
            _patientManager = patientManager;
            _patientClosable = patientClosable;
            _dialogService = dialogService;
            _userManager = userManager;
            _hipaaConfigurationGateway = hipaaConfigurationGateway;
            _inEditModeResponse = new QueryObjection(string.Empty);
            _logger = loggerService.GetLogger(GetType());
            // Named logger for deletion and restore records, distinct from the type-based logger
            // obtained just above.
            _deletionLogger = loggerService.GetLogger("MediaEraser");
            _locker = locker;

            // Keeps CurrentPatient in step with registration changes; the handler is dispatched on
            // the UI thread.
            _eventAggregator.GetEvent<PatientRegistrationChangedEvent>().Subscribe(OnPatientRegistrationChanged, OwsThreadOption.UIThread, true);
            // The returned handle is the only way to end this registration, which Dispose(bool)
            // does.
            _hipaaSettingsChangedCallBackHandle = notificationReceiver.RegisterFor<HipaaConfigurationChangedNotification>(OnHipaaConfigChanged);

            // Each command pairs an execute handler with a can-execute predicate. Every predicate
            // catches its own exceptions, shows a warning and returns false, so a failing check
            // disables the command instead of propagating.
            NewPatientCommand = new OwsUICommand(OnNewPatientCommand, CanDoNewPatientCommand);
            EditPatientCommand = new OwsUICommand(OnEditPatientCommand, CanDoEditPatientCommand);
            DeletePatientCommand = new OwsUICommand(OnDeletePatientCommand, CanDoDeletePatientCommand);
            UndeletePatientCommand = new OwsUICommand(OnUndeletePatientCommand, CanDoUndeletePatientCommand);
            RegisterAndShowTimelineCommand = new OwsUICommand(OnRegisterAndShowTimelineCommand, CanRegisterPatient);
            RegisterAndGotoNextStepCommand = new OwsUICommand(OnRegisterAndGotoNextStepCommand, CanRegisterPatient);
            // Shares both the handler and the predicate with RegisterAndShowTimelineCommand, so
            // the two commands behave identically.
            OpenMediaSelectionPhaseCommand = new OwsUICommand(OnRegisterAndShowTimelineCommand, CanRegisterPatient);
            // Opens the exposure phase for the selected patient, gated by the same registration
            // predicate as the other registration commands.
            OpenAcquisitionPhaseCommand = new OwsUICommand(OnRegisterAndShowExposurePhase, CanRegisterPatient);
        }

        /// <summary>
        /// Dispose(bool) does not branch on its flag, so the finalizer also releases the
        /// notification handle unless Dispose already ran and suppressed finalization.
        /// </summary>
        ~PatientManagementModel()
        {
            Dispose(false);
        }

        public IOwsUICommand OpenMediaSelectionPhaseCommand { get; }

        public IOwsUICommand OpenAcquisitionPhaseCommand { get; }

        public IOwsUICommand RegisterAndShowTimelineCommand { get; }

        public IOwsUICommand RegisterAndGotoNextStepCommand { get; }

        public IOwsUICommand NewPatientCommand { get; }

        public IOwsUICommand DeletePatientCommand { get; }

        public IOwsUICommand UndeletePatientCommand { get; }

        public IOwsUICommand EditPatientCommand { get; }

        /// <summary>
        /// Set only by the registration-change handler and by UpdateCurrentPatient; the setter is
        /// private.
        /// </summary>
        public IPatientModel CurrentPatient
        {
            get { return _currentPatient; }
            private set
            {
                CompareSetRaiseProperty(ref _currentPatient, value);
            }
        }

        /// <summary>
        /// Patient picked in the list. The command predicates and handlers read it, and
        /// ShowPatientSelection can preselect it by GUID.
        /// </summary>
        public IPatientModel SelectedPatient
        {
            get { return _selectedPatient; }
            set
            {
                CompareSetRaiseProperty(ref _selectedPatient, value);
            }
        }

        /// <summary>
        /// Holds the patient open in the editor, or null when no edit is in progress.
        /// </summary>
        public IPatientModel EditPatient
        {
            get { return _editPatient; }
            private set
            {
                CompareSetRaiseProperty(ref _editPatient, value);
            }
        }

        public string SortFieldHeaderName
        {
            get;
            set;
        }

        public int AttendingDoctorId
        {
            get;
            set;
        }

        /// <summary>
        /// True between OpenPatientEditor and ClosePatientEditor. While it is set, the new, edit,
        /// delete and undelete commands are all disabled.
        /// </summary>
        public bool IsInEditState
        {
            get { return _isInEditState; }
            private set
            {
                CompareSetRaiseProperty(ref _isInEditState, value);
            }
        }

        public void ShowPatientSelection()
        {
            ShowPatientSelection(Guid.Empty);
        }

        /// <summary>
        /// Registers the lazily created view with the layout manager on every call. Guid.Empty, as
        /// passed by the parameterless overload, skips preselection and leaves SelectedPatient as
        /// it was.
        /// </summary>
        public void ShowPatientSelection(Guid patientGuid)
        {
            _layoutManager.RegisterView(GetPatientManagementView());

            if (patientGuid != Guid.Empty)
            {
                SelectedPatient = _patientManager.GetPatientModel(patientGuid);
            }
        }

        /// <summary>
        /// Wraps the objection created in the constructor as a sequence through the AsEnumerable
        /// extension.
        /// </summary>
        public IEnumerable<QueryObjection> CanCloseQuery()
        {
            return _inEditModeResponse.AsEnumerable();
        }

        public void OnClosing()
        {
        }

        public void OnClosed()
        {
        }

        /// <summary>
        /// Discards the edit by closing the editor and releasing the patient without saving
        /// anything.
        /// </summary>
        public void CancelPatientEdit()
        {
            FinishPatientEdit();
        }
        /// <summary>
        /// A Guid of Guid.Empty marks a patient started through the new-patient command; any other
        /// Guid is an existing record being edited.
        /// </summary>
        public void SavePatient()
        {
            // Declared outside the try so the catch blocks can describe the patient. If
            // EditPatient is null, reading its Guid throws, the general handler catches it with
            // patient still null, and the message builders fall back to the no-patient texts.
            IPatientModel patient = null;
            try
            {
                patient = EditPatient;
                if (patient.Guid == Guid.Empty)
                {
                    // After a new patient is stored, the editor is closed and EditPatient is
                    // cleared before registration. As a result, the FinishPatientEdit call at the
                    // end finds nothing left to close or release.
                    patient = SaveNewPatient(patient);
                    ClosePatientEditor();
                    EditPatient = null;
                    // The freshly stored patient is registered and the exposure phase opened
                    // straight away; a failure here is reported like a save failure.
                    _patientManagement.RegisterAndShowExposurePhase(patient);
                }
                else
                {
                    // For an existing patient, the save happens only if the stored record still
                    // matches the snapshot taken when editing began.
                    SaveEditPatient(patient);
                }
            }
            catch (LockException lockException)
            {
                LogExceptionOnSavingPatient(patient, lockException);
                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(CreateLockFailedMessage(patient, lockException.BlockingLockInfos), null, false));
            }
            catch (OwsDuplicateDataException ownexException)
            {
                LogExceptionOnSavingPatient(patient, ownexException);
                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(CreateDuplicatePatientSaveFailedMessage(patient), null, false));
            }
            catch (Exception ex)
            {
                LogExceptionOnSavingPatient(patient, ex);
                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(CreateDefaultPatientSaveFailedMessage(patient), null, false));
            }
            // Runs after success and failure alike, so a failed save also discards the edit,
            // leaves edit mode and releases an existing patient's lock unless it is the registered
            // one.
            FinishPatientEdit();
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Replaces null, empty or whitespace text with the replacement in angle brackets and
        /// returns any other text unchanged; for example, a blank text with replacement "n/a" gives
        /// "&lt;n/a&gt;".
        /// </summary>
        private static string ConvertTextToUserInterfaceConformConditionallyReplacedText(string text, string replacementContent)
        {
            return string.IsNullOrWhiteSpace(text) ? string.Format("<{0}>", replacementContent) : text;
        }

        /// <summary>
        /// A missing birth date shows as the lower-cased Unknown resource in angle brackets; a
        /// present one uses the current culture's short date pattern.
        /// </summary>
        private static string ConvertDateTimeToUserInterfaceConformShortDate(DateTime? dateTime)
        {
            return dateTime?.ToShortDateString() ?? string.Format("<{0}>", BasicResources.Unknown.ToLower());
        }

        private static string ConvertTextToUserInterfaceConformConditionalUnknownText(string text)
        {
            return ConvertTextToUserInterfaceConformConditionallyReplacedText(text, BasicResources.Unknown.ToLower());
        }

        private static string ConvertTextToUserInterfaceConformConditionalNotAvailableText(string text)
        {
            return ConvertTextToUserInterfaceConformConditionallyReplacedText(text, BasicResources.NotAvailable.ToLower());
        }

        /// <summary>
        /// Fills the four placeholders of the save-failure text with last name, first name, birth
        /// date and card ID, each replaced by a placeholder when absent. A null patient yields the
        /// no-patient text instead.
        /// </summary>
        private static string CreateDefaultPatientSaveFailedMessage(IPatientModel patient)
        {
            return patient != null ?
                string.Format(Resources.SaveExceptionMessage,
                    ConvertTextToUserInterfaceConformConditionalUnknownText(patient.LastName),
                    ConvertTextToUserInterfaceConformConditionalUnknownText(patient.FirstName),
                    ConvertDateTimeToUserInterfaceConformShortDate(patient.BirthDate),
                    ConvertTextToUserInterfaceConformConditionalNotAvailableText(patient.CardId)) :
                Resources.NoPatientExceptionMessage;
        }

        /// <summary>
        /// Same field formatting as the default save-failure message, but with the
        /// duplicate-patient text.
        /// </summary>
        private static string CreateDuplicatePatientSaveFailedMessage(IPatientModel patient)
        {
            return patient != null ?
                string.Format(Resources.DuplicatePatientExceptionMessage,
                    ConvertTextToUserInterfaceConformConditionalUnknownText(patient.LastName),
                    ConvertTextToUserInterfaceConformConditionalUnknownText(patient.FirstName),
                    ConvertDateTimeToUserInterfaceConformShortDate(patient.BirthDate),
                    ConvertTextToUserInterfaceConformConditionalNotAvailableText(patient.CardId)) :
                Resources.NoPatientExceptionMessage;
        }

        /// <summary>
        /// Builds the body of the deletion password dialog: patient details, followed by a blank
        /// line and a media warning only if media remain. Three media, for instance, select the
        /// plural warning formatted with 3, while a count of zero or less returns the details
        /// alone.
        /// </summary>
        private static string CreateDeletionConfirmationMessage(IPatientManager manager, IPatientModel patient)
        {
            string message = string.Format(
                BasicResources.DeletePatientPermanentDescription,
                ConvertTextToUserInterfaceConformConditionalUnknownText(patient.LastName),
                ConvertTextToUserInterfaceConformConditionalUnknownText(patient.FirstName),
                ConvertDateTimeToUserInterfaceConformShortDate(patient.BirthDate),
                ConvertTextToUserInterfaceConformConditionalNotAvailableText(patient.CardId));

            int mediaCount = manager.GetPatientMediaCount(patient, false);
            if (mediaCount <= 0)
            {
                return message;
            }

            string mediaMessage = string.Format(mediaCount == 1 ? BasicResources.DeletePatientRemainingMediumWarning : BasicResources.DeletePatientRemainingMediaWarning, mediaCount);

            return string.Concat(message, Environment.NewLine, Environment.NewLine, mediaMessage);
        }

        /// <summary>
        /// Composes the lock failure text from the patient details, then, after a blank line, the
        /// distinct blocking client names under a Station or Stations label, then a retry hint when
        /// any blocking lock is a read or write lock. Two locks from client A and one from client B
        /// produce the plural label followed by "A, B".
        /// </summary>
        private static string CreateLockFailedMessage(IPatientModel patient, IReadOnlyList<BlockingLockInfo> blockingLockInfos)
        {
            if (patient == null)
            {
                return Resources.LockFailedInfoMessageNoPatient;
            }

            string result = string.Format(Resources.LockFailedInfoMessageNoExecutionDueToPatientBeingLocked,
                ConvertTextToUserInterfaceConformConditionalUnknownText(patient.LastName),
                ConvertTextToUserInterfaceConformConditionalUnknownText(patient.FirstName),
                ConvertDateTimeToUserInterfaceConformShortDate(patient.BirthDate),
                ConvertTextToUserInterfaceConformConditionalNotAvailableText(patient.CardId));

            // Distinct drops repeated client names. A null lock list leaves this null and skips
            // the station line.
            List<string> blockingClientNames = blockingLockInfos?.Select(blockingLockInfo => blockingLockInfo.ClientName).Distinct().ToList();
            if (blockingClientNames != null && blockingClientNames.Any())
            {
                result += string.Format("{0}{1}", Environment.NewLine, Environment.NewLine) +
                    string.Format("{0}:", blockingClientNames.Count == 1 ? Resources.Station : Resources.Stations) +
                    string.Format(" {0}", string.Join(", ", blockingClientNames));
            }

            if (blockingLockInfos != null)
            {
                // The retry hint is added only when at least one lock has the Read or Write level;
                // locks of any other level add nothing.
                if (blockingLockInfos.Select(blockingLockInfo => blockingLockInfo.Level).Any(lockLevel => lockLevel == LockLevel.Read || lockLevel == LockLevel.Write))
                {
                    result += string.Format(Resources.LockFailedInfoMessageInformOnRetry, Environment.NewLine);
                }
            }

            return result;
        }

        /// <summary>
        /// Asks the locker for locks held by other owners on this object's GUID. A null object
        /// counts as not locked, while any exception from the locker counts as locked, which keeps
        /// delete and undelete disabled when the lock state cannot be read.
        /// </summary>
        private static bool IsLockHeldByOthers(ILocker locker, IIdentifyable identifiableObject)
        {
            try
            {
                return identifiableObject != null &&
                    locker.GetHeldLocks(new List<Guid>() { identifiableObject.Guid }, LockOwnerScope.Others).Any();
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Logs every identifying field of the patient together with the exception; a null patient
        /// gets a separate message instead.
        /// </summary>
        private void LogExceptionOnSavingPatient(IPatientModel patient, Exception exception)
        {
            if (patient == null)
            {
                _logger.Error($"There is no valid patient instance given, i.e the variable '{nameof(patient)}' is NULL.", exception);
            }
            else
            {
                _logger.Error($"The patient with Guid '{patient.Guid}'," +
                    $" Last Name '{patient.LastName}'," +
                    $" First Name '{patient.FirstName}'," +
                    $" Birthdate '{patient.BirthDate}'," +
                    $" and CardId '{patient.CardId}' could not be saved.", exception);
            }
        }

        /// <summary>
        /// Builds the view once, in the patient context category with this model, attaches context
        /// help, and returns the cached instance on later calls.
        /// </summary>
        private LayoutableView GetPatientManagementView()
        {
            if (_patientManagementView == null)
            {
                _patientManagementView = _layoutManager.CreateLayoutableView<IPatientManagementView, IPatientManagementViewModel, IPatientManagementModel>(ContextCategory.Patient, this);
                _patientManagementView.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle);
            }
            return _patientManagementView;
        }

        /// <summary>
        /// Shows a dialog with a single OK option. A blank title or message falls back to the
        /// default resource text.
        /// </summary>
        private void ShowUserMessage(string title, string message)
        {
            OptionsDialogData optionsDialogData = new OptionsDialogData(
                string.IsNullOrWhiteSpace(title) ? Resources.DefaultMessageTitle : title,
                string.IsNullOrWhiteSpace(message) ? Resources.DefaultMessage : message,
                new[]
                {
                        new VelnoLin.Fundamentals.UI.Controls.Dialog.Option(BasicResources.Ok)
                });

            _dialogService.ShowOptionsDialog(optionsDialogData);
        }

        /// <summary>
        /// Logs a warning naming the calling member, which CallerMemberName fills in unless a name
        /// is passed explicitly, and then shows the message to the user.
        /// </summary>
        private void TraceCommandUsageException(string title, string message, Exception exception, [CallerMemberName] string commandMethodName = null)
        {
            _logger.Warn($"An exception occurred upon execution of the method {commandMethodName}.", exception);

            ShowUserMessage(title, message);
        }

        /// <summary>
        /// Default form, using the warning title with the exception's message inserted into the
        /// generic error text.
        /// </summary>
        private void TraceCommandUsageException(Exception exception, [CallerMemberName] string commandMethodName = null)
        {
            TraceCommandUsageException(Resources.WarningMessageTitle, string.Format(Resources.WarningMessageOnError, exception.Message), exception, commandMethodName);
        }

        private bool CanDoNewPatientCommand()
        {
            try
            {
                return !IsInEditState;
            }
            catch (Exception exception)
            {
                TraceCommandUsageException(exception);

                return false;
            }
        }

        /// <summary>
        /// Starts a blank patient with no birth date and the current time as entry date. Its Guid
        /// is not set here; SavePatient takes the new-patient path for Guid.Empty.
        /// </summary>
        private void OnNewPatientCommand()
        {
            try
            {
                EditPatient = new PatientData { BirthDate = null, EntryDate = DateTime.Now };
                OpenPatientEditor();
            }
            catch (Exception exception)
            {
                TraceCommandUsageException(exception);
            }
        }

        /// <summary>
        /// Registration requires a selected, non-deleted patient and a workflow manager that allows
        /// the registration step; the check passes the NoPatient payload.
        /// </summary>
        private bool CanRegisterPatient()
        {
            try
            {
                IPatientModel currentSelectedPatient = SelectedPatient;
                if (currentSelectedPatient == null || currentSelectedPatient.IsDeleted)
                {
                    return false;
                }
                return _workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(RegisterPatientPayload.NoPatient);
            }
            catch (Exception exception)
            {
                TraceCommandUsageException(exception);

                return false;
            }
        }

        /// <summary>
        /// Reloads the stored record, takes a read lock, opens the editor on the given copy and
        /// then snapshots the stored record. If loading or locking throws, nothing after it runs,
        /// edit mode is never entered, and ExecutePatientCommand reports the error.
        /// </summary>
        private void StartPatientEdit(IPatientModel patient)
        {
            // Synchronize changes from the DB first
            IPatientModel storedPatient = _patientManager.GetPatientModel(patient.Guid, false, true);

            _patientManager.ReadLockPatient(patient.Guid);
            EditPatient = patient;
            OpenPatientEditor();

            // Only the fields listed here take part in the later conflict check; a change
            // elsewhere to a field left out would go unnoticed.
            _editPatientComparer = new VelnoLin.Tools.Comparer<PatientDto>(property => property.AttendingDoctorId,
             property => property.BirthDate,
             property => property.Birthplace,
             property => property.DeletionDate,
             property => property.EntryDate,
             property => property.CardId,
             property => property.FirstName,
             property => property.Guid,
             property => property.InsuranceNumber,
             property => property.IsCardIdExternal,
             property => property.IsDeleted,
             property => property.Key,
             property => property.LatestMediaDate,
             property => property.LastName,
             property => property.PicturePath,
             property => property.Sex);

            // The snapshot is taken from the database state loaded above, not from the edited
            // copy, so the user's own edits are never mistaken for conflicts.
            _editPatientComparer.Freeze(((IPatientModelInternal)storedPatient).Patient);
        }

        /// <summary>
        /// Closes the editor, clears EditPatient and releases the patient. The release is skipped
        /// for a null patient, for a new patient with an empty Guid, and for the currently
        /// registered patient, which stays held.
        /// </summary>
        private void FinishPatientEdit()
        {
            ClosePatientEditor();
            IPatientModel patient = EditPatient;
            EditPatient = null;
            if (_patientManager.CurrentPatientModel != patient && patient != null && patient.Guid != Guid.Empty)
            {
                _patientManager.ReleasePatient(patient.Guid);
            }
        }

        /// <summary>
        /// Edits a clone of the selected patient, so the list entry stays untouched until the save;
        /// the cast expects the selection to implement the internal interface.
        /// </summary>
        private void OnEditPatientCommand()
        {
            IPatientModelInternal patientInternalToModify = SelectedPatient as IPatientModelInternal;

            ExecutePatientCommand(StartPatientEdit, patientInternalToModify.Clone());
        }

        private bool CanDoEditPatientCommand()
        {
            try
            {
                IPatientModel selectedPatient = SelectedPatient;
                // Patients whose card ID is external cannot be edited here.
                return !IsInEditState && selectedPatient != null && !selectedPatient.IsCardIdExternal;
            }
            catch (Exception exception)
            {
                TraceCommandUsageException(exception);

                return false;
            }
        }

        private void OnPatientRegistrationChanged(OwsValueChangedEventArgs<IPatientModel> eventArgs)
        {
            CurrentPatient = eventArgs.NewValue;
        }
        private void OnRegisterAndShowTimelineCommand()
        {
            ExecutePatientCommand(_patientManagement.RegisterPatientAndShowTimeline, SelectedPatient);
        }

        private void OnRegisterAndShowExposurePhase()
        {
            ExecutePatientCommand(_patientManagement.RegisterAndShowExposurePhase, SelectedPatient);
        }

        /// <summary>
        /// A patient with a latest media date goes to the timeline; a patient without one goes to
        /// the exposure phase.
        /// </summary>
        private void OnRegisterAndGotoNextStepCommand()
        {
            IPatientModel selectedPatient = SelectedPatient;
            if (selectedPatient.LatestMediaDate.HasValue)
            {
                ExecutePatientCommand(_patientManagement.RegisterPatientAndShowTimeline, selectedPatient);
            }
            else
            {
                ExecutePatientCommand(_patientManagement.RegisterAndShowExposurePhase, selectedPatient);
            }
        }

        /// <summary>
        /// Ignores a null notification. Otherwise it reads the current configuration from the
        /// gateway and republishes it on the event aggregator.
        /// </summary>
        private void OnHipaaConfigChanged(HipaaConfigurationChangedNotification hipaaChangedNotification)
        {
            if (hipaaChangedNotification == null)
            {
                return;
            }

            HipaaConfiguration hippaConfig = _hipaaConfigurationGateway.GetHipaaConfiguration();
            _eventAggregator.GetEvent<HipaaConfigurationChangedEvent>().Publish(hippaConfig);
        }

        /// <summary>
        /// Creates the stored patient from the identity fields, copies the remaining fields, stores
        /// an empty card ID as null and saves. An image is assigned only after that first save and
        /// is followed by a second save; the created event is published last.
        /// </summary>
        private IPatientModel SaveNewPatient(IPatientModel newPatient)
        {
            PatientInfo newPatientInfo = new PatientInfo(newPatient.FirstName, newPatient.LastName, newPatient.BirthDate, newPatient.CardId, newPatient.IsCardIdExternal);

            IPatientModel patient = _patientManager.CreatePatientModel(newPatientInfo);
            patient.InsuranceNumber = newPatient.InsuranceNumber;
            patient.AttendingDoctorModel = newPatient.AttendingDoctorModel;
            patient.Sex = newPatient.Sex;
            patient.EntryDate = newPatient.EntryDate;
            patient.Birthplace = newPatient.Birthplace;
            // Empty card IDs are stored as null rather than as an empty string.
            if (patient.CardId.IsNullOrEmpty())
            {
                patient.CardId = null;
            }

            _patientManager.SavePatientModel(patient);

            if (newPatient.PatientImage != null)
            {
                patient.PatientImage = newPatient.PatientImage;
                _patientManager.SavePatientModel(patient);
            }
            _eventAggregator.GetEvent<PatientCreatedEvent>().Publish(patient);

            return patient;
        }

        /// <summary>
        /// Reloads the stored record. A missing record is logged and rethrown with a resource text
        /// plus the GUID, which the general handler in SavePatient then reports.
        /// </summary>
        private void SaveEditPatient(IPatientModel editPatient)
        {
            IPatientModel patientToUpdate;
            try
            {
                patientToUpdate = _patientManager.GetPatientModel(editPatient.Guid, false, true);
            }
            catch (OwsElementNotFoundException ownException)
            {
                _logger.Warn($"The patient with Guid '{editPatient.Guid}' could not be found.", ownException);
                throw new OwsElementNotFoundException(Resources.PatientNotFound + editPatient.Guid);
            }

            // A matching snapshot means no other station changed the record since editing began,
            // so the edit is saved, the registered patient refreshed and the old and new values
            // published. Otherwise nothing is saved and the user is told about the edit made at
            // another station.
            if (_editPatientComparer.CompareToFrozen(((IPatientModelInternal)patientToUpdate).Patient))
            {
                _patientManager.SavePatientModel(editPatient);
                UpdateCurrentPatient(editPatient);
                _eventAggregator.GetEvent<PatientUpdatedEvent>().Publish(new UpdatedPatient(patientToUpdate, editPatient));
            }
            else
            {
                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(Resources.PatientEditedAtAnotherStation, null, false));
            }
        }

        /// <summary>
        /// Acts only when the edited patient is the registered one. It replaces CurrentPatient and
        /// also copies each field onto the manager's current model object, so holders of that
        /// object see the new values.
        /// </summary>
        private void UpdateCurrentPatient(IPatientModel patient)
        {
            IPatientModel currentPatient = _patientManager.CurrentPatientModel;

            if (currentPatient == null || patient.Guid != currentPatient.Guid)
            {
                return;
            }
            CurrentPatient = patient;
            currentPatient.LastName = patient.LastName;
            currentPatient.FirstName = patient.FirstName;
            currentPatient.InsuranceNumber = patient.InsuranceNumber;
            currentPatient.CardId = patient.CardId;
            currentPatient.IsCardIdExternal = patient.IsCardIdExternal;
            currentPatient.LatestMediaDate = patient.LatestMediaDate;
            currentPatient.BirthDate = patient.BirthDate;
            currentPatient.Birthplace = patient.Birthplace;
            currentPatient.AttendingDoctorModel = patient.AttendingDoctorModel;
            currentPatient.EntryDate = patient.EntryDate;
            currentPatient.Sex = patient.Sex;
            currentPatient.PatientImage = patient.PatientImage;
        }

        /// <summary>
        /// Does nothing when not in edit state. Otherwise it detaches this model as closing
        /// stakeholder and re-enables the workflow that OpenPatientEditor disabled.
        /// </summary>
        private void ClosePatientEditor()
        {
            if (!IsInEditState)
            {
                return;
            }

            _patientClosable?.DetachPatientClosingStakeholder(this);

            _workflowManager.EnableWorkflow();
            IsInEditState = false;
        }

        /// <summary>
        /// Counterpart of ClosePatientEditor and likewise a no-op when already in that state; the
        /// stakeholder attachment is skipped if no closable was injected.
        /// </summary>
        private void OpenPatientEditor()
        {
            if (IsInEditState)
            {
                return;
            }
            _workflowManager.DisableWorkflow();

            _patientClosable?.AttachPatientClosingStakeholder(this);
            IsInEditState = true;
        }

        /// <summary>
        /// Runs a patient action and turns any failure into a logged warning plus a dialog. A lock
        /// conflict gets the detailed lock message, and the original command's name is carried into
        /// the log.
        /// </summary>
        private void ExecutePatientCommand(Action<IPatientModel> action, IPatientModel patient, [CallerMemberName] string callingMethodName = null)
        {
            try
            {
                action(patient);
            }
            catch (LockException lockException)
            {
                TraceCommandUsageException(Resources.InfoMessageTitle, CreateLockFailedMessage(patient, lockException.BlockingLockInfos), lockException, callingMethodName);
            }
            catch (Exception exception)
            {
                TraceCommandUsageException(exception, callingMethodName);
            }
        }

        /// <summary>
        /// Deleting the registered patient first requires that it can be closed, then logs it out,
        /// which includes the admin password check. Any other patient needs only the admin
        /// password. Both paths end by deleting the patient and writing an anonymized log record.
        /// </summary>
        private void DeletePatient(IPatientModel patient)
        {
            if (!CanDeletePatient(patient))
            {
                return;
            }

            // The null-conditional comparison yields false when no patient is registered.
            bool mustPatientBeDeregistered = _patientManager.CurrentPatientModel?.Guid == patient.Guid;
            if (mustPatientBeDeregistered)
            {
                if (!_patientManager.CanClosePatientModel())
                {
                    ShowUserMessage(Resources.InfoMessageTitle, Resources.InfoMessagePatientCannotBeDeregisteredOnDeletion);

                    return;
                }

                if (!LogoutPatient(patient, true))
                {
                    return;
                }
            }
            else if (!ValidateAdminPrivileges(patient))
            {
                return;
            }

            _patientManager.DeletePatientModel(patient);
            _deletionLogger.Info($"Patient {patient.Guid} Name: {AnonymizeString(patient.LastName)}, {AnonymizeString(patient.FirstName)} marked for deletion by {Environment.UserName}");
        }

        /// <summary>
        /// Deletion needs no lock held by others, no open editor, a patient that is not already
        /// deleted, and at least one active admin user.
        /// </summary>
        private bool CanDeletePatient(IPatientModel patient)
        {
            try
            {
                return !IsLockHeldByOthers(_locker, patient) &&
                    !IsInEditState &&
                    patient != null &&
                    !patient.IsDeleted &&
                    _userManager.GetActiveUserModelsByRoleName(RoleNames.Admin).FirstOrDefault() != null;
            }
            catch (Exception exception)
            {
                TraceCommandUsageException(exception);

                return false;
            }
        }

        /// <summary>
        /// Works on a clone of the selection, as edit and undelete do.
        /// </summary>
        private void OnDeletePatientCommand()
        {
            IPatientModelInternal patientInternalToModify = SelectedPatient as IPatientModelInternal;

            ExecutePatientCommand(DeletePatient, patientInternalToModify.Clone());
        }

        private bool CanDoDeletePatientCommand()
        {
            try
            {
                return CanDeletePatient(SelectedPatient);
            }
            catch (Exception exception)
            {
                TraceCommandUsageException(exception);

                return false;
            }
        }

        /// <summary>
        /// Restores a deleted patient after rechecking the undelete conditions, then records the
        /// restore with anonymized names.
        /// </summary>
        private void UndeletePatient(IPatientModel patient)
        {
            if (!CanUndeletePatient(patient))
            {
                return;
            }

            _patientManager.UndeletePatientModel(patient);
            _deletionLogger.Info($"Patient {patient.Guid} Name: {AnonymizeString(patient.LastName)}, {AnonymizeString(patient.FirstName)}  restored by {Environment.UserName}");
        }

        /// <summary>
        /// Keeps the first two characters and masks each remaining one with a star. "Abcdef"
        /// becomes "Ab****"; null, blank and names of two characters or fewer become a single star.
        /// </summary>
        private string AnonymizeString(string name)
        {
            if (!name.IsNullOrWhiteSpace() && name?.Length > 2)
            {
                return name.Substring(0, 2) + new string('*', name.Length - 2);
            }
            return "*";
        }

        /// <summary>
        /// Restore counterpart of CanDeletePatient: the patient must already be deleted, and no
        /// admin user is required.
        /// </summary>
        private bool CanUndeletePatient(IPatientModel patient)
        {
            return !IsLockHeldByOthers(_locker, patient) &&
                   !IsInEditState &&
                   patient != null &&
                   patient.IsDeleted;
        }

        private void OnUndeletePatientCommand()
        {
            IPatientModelInternal patientInternalToModify = SelectedPatient as IPatientModelInternal;

            ExecutePatientCommand(UndeletePatient, patientInternalToModify.Clone());
        }

        private bool CanDoUndeletePatientCommand()
        {
            try
            {
                return CanUndeletePatient(SelectedPatient);
            }
            catch (Exception exception)
            {
                TraceCommandUsageException(exception);

                return false;
            }
        }

        /// <summary>
        /// Requires an active admin user. If that user has no password, an information dialog is
        /// shown and deletion is refused. Otherwise a password dialog with the deletion details is
        /// shown, and only a true result counts as consent, so a null or false result refuses.
        /// </summary>
        private bool ValidateAdminPrivileges(IPatientModel patient)
        {
            IUserModel administrator = _userManager.GetActiveUserModelsByRoleName(RoleNames.Admin).FirstOrDefault();

            if (administrator == null)
            {
                return false;
            }

            if (administrator.Password.IsNullOrEmpty())
            {
                var data = new OptionsDialogData(
        BasicResources.DeletePatientPermanentTitle,
        WidgetResources.PatientDeleteDialog_NotAuthenticated,
        new[]
            {
                    new VelnoLin.Fundamentals.UI.Controls.Dialog.Option(BasicResources.Ok)
            });
                _dialogService.ShowOptionsDialog(data);

                return false;
            }

            Option yesOption = new Option(BasicResources.Yes, new Uri(ICON_APPLY_URI_STRING));
            Option noOption = new Option(BasicResources.No, new Uri(ICON_CANCEL_URI_STRING));
            bool? result = _dialogService.ShowPasswordDialog(new PasswordDialogData(
                BasicResources.DeletePatientPermanentTitle,
                CreateDeletionConfirmationMessage(_patientManager, patient),
                BasicResources.DeletePatientQuestion,
                BasicResources.PasswordDescription,
                yesOption,
                noOption,
                administrator.Password,
                BasicResources.PasswordDisplayModeHint));
            return result.HasValue && result.Value;
        }

        /// <summary>
        /// Fails at once without an active admin. An unsaved media session is offered for saving
        /// first, and cancelling aborts with the patient still registered. The admin check follows
        /// the save prompt, and the session is closed only if it was saved here, just before the
        /// patient model is closed.
        /// </summary>
        private bool LogoutPatient(IPatientModel patient, bool areAdminPrivilegesNeeded)
        {
            if (_userManager.GetActiveUserModelsByRoleName(RoleNames.Admin).FirstOrDefault() == null)
            {
                return false;
            }

            bool hasMediaSessionBeenSaved = false;
            if (_mediaSessionManager.CurrentMediaSession != null && !_mediaSessionManager.IsCurrentSessionSaved)
            {
                // A true cancelled value means the user aborted the save prompt.
                SaveSession(out bool cancelled, true);

                if (cancelled)
                {
                    return false;
                }

                hasMediaSessionBeenSaved = true;
            }

            if (areAdminPrivilegesNeeded && !ValidateAdminPrivileges(patient))
            {
                return false;
            }

            if (hasMediaSessionBeenSaved)
            {
                _mediaSessionManager.CloseCurrentMediaSession();
            }

            _patientManager.ClosePatientModel();
            GC.Collect();

            return true;
        }

        /// <summary>
        /// Releases the notification subscription; the flag turns repeated calls into no-ops.
        /// </summary>
        private void Dispose(bool isDisposing)
        {
            if (_isDisposed)
            {
                return;
            }

            _hipaaSettingsChangedCallBackHandle?.Dispose();

            _isDisposed = true;
        }
    }
}
