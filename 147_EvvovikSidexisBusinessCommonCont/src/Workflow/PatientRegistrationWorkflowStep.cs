#region

using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Windows;
using System.Windows.Input;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Fundamentals.UI.Controls.OptionsControl;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using VelnoLin.Resources.Properties;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Interaction;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using VelnoLin.Business.Model.Contracts.Locking;

#endregion

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Represents the logon and logout of a patient.
    /// </summary>
    public sealed partial class PatientRegistrationWorkflowStep : IWorkflowStep<RegisterPatientPayload>
    {
        #region Fields
        private readonly IPatientManager _patientManager;
        private readonly IPatientRegistrationManager _patientRegistrationManager;
        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly IModuleInitializationService _moduleLoader;
        private bool _patientModuleLoaded;
        private readonly ISaveSessionInteractionHandler _saveSessionInteractionHandler;
        private readonly IPatientClosable _patientClosable;
        private readonly ILogger _logger;
        private readonly IDialogService _dialogService;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="PatientRegistrationWorkflowStep"/> class.
        /// </summary>
        /// <param name="patientRegistrationManager">An instance of the <see cref="IPatientRegistrationManager"/> interface.</param>
        /// <param name="patientManager">An instance of the <see cref="IPatientManager"/> interface.</param>
        /// <param name="mediaSessionManager">An instance of the <see cref="IMediaSessionManager"/> interface.</param>
        /// <param name="saveSessionInteractionHandler">An instance of the <see cref="ISaveSessionInteractionHandler"/> interface.</param>
        /// <param name="patientClosable">An instance of the <see cref="IPatientClosable"/> interface.</param>
        /// <param name="moduleLoader">An instance of the <see cref="IModuleInitializationService"/> interface.</param>
        /// <param name="loggerSvc">An instance of the <see cref="ILogger"/> interface.</param>
        /// <param name="dialogService">An instance of the <see cref="IDialogService"/> interface.</param>
        public PatientRegistrationWorkflowStep(IPatientRegistrationManager patientRegistrationManager, IPatientManager patientManager, IMediaSessionManager mediaSessionManager, ISaveSessionInteractionHandler saveSessionInteractionHandler, IPatientClosable patientClosable, IModuleInitializationService moduleLoader, ILoggerService loggerSvc, IDialogService dialogService)
        {
            _patientRegistrationManager = patientRegistrationManager;
            _patientManager = patientManager;
            _mediaSessionManager = mediaSessionManager;
            _saveSessionInteractionHandler = saveSessionInteractionHandler;
            _patientClosable = patientClosable;
            _logger = loggerSvc.GetLogger(GetType());
            _dialogService = dialogService;
            _moduleLoader = moduleLoader;
            _moduleLoader.ModuleInitializationReady += HandleModuleLoaderModuleInitializationReady;
        }

        /// <summary>
        /// The finalizer runs on the finalizer thread and touches another object that may already
        /// have been finalized.
        /// </summary>
        ~PatientRegistrationWorkflowStep()
        {
            _moduleLoader.ModuleInitializationReady -= HandleModuleLoaderModuleInitializationReady;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the currently logged on patient (if no patient is logged on the value is <c>null</c>).
        /// </summary>
        /// <value>The current patient.</value>
        public IPatientModel CurrentPatient
        {
            get
            {
                return _patientRegistrationManager.RegisteredPatient;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// This event notifies whether the value of <see cref="CanPerform"/> has changed or not.
        /// </summary>
        public event Action<object, EventArgs> CanPerformChanged;
        #endregion

        #region Publics
        /// <summary>
        /// Checks if it is allowed to terminate this workflow step.
        /// </summary>
        /// <returns><c>true</c> in case it is allowed, otherwise <c>false</c>.</returns>
        public bool CanTerminate()
        {
            return true;
        }

        /// <summary>
        /// Checks if it is allowed to perform this workflow step.
        /// </summary>
        /// <returns><c>true</c> in case it is allowed, otherwise <c>false</c>.</returns>
        public bool CanPerform()
        {
            return _patientModuleLoaded;
        }

        /// <summary>
        /// Performs a workflow transition of this workflow step.
        /// </summary>
        public void Perform()
        {
            // Before the patient module is loaded, the parameterless call does nothing instead of
            // throwing.
            if (!_patientModuleLoaded)
            {
                return;
            }
            // Method cannot be performed since we have to know which patient should be logged on or if a patient should be logged off
            throw new OwsInvalidOperationException("Cannot call perform without a given patient.");
        }

        /// <summary>
        /// Is called when this workflow step is terminated.
        /// </summary>
        public void OnTerminated()
        {
            _logger.Debug("calling OnTerminated");
            // Detaches the module handler in case termination happens before the patient module
            // was ever loaded.
            _moduleLoader.ModuleInitializationReady -= HandleModuleLoaderModuleInitializationReady;
        }

        /// <summary>
        /// Performs a workflow transition of this workflow step.
        /// </summary>
        /// <param name="input">The input patient.</param>
        public void Perform(RegisterPatientPayload input)
        {
            // HasPatient selects between logon and logout; LogonPatient switches patients by
            // logging the current one off first.
            if (input.HasPatient)
            {
                LogonPatient(input);
                return;
            }
            LogoutPatient(input);
        }

        /// <summary>
        /// Checks if it is allowed to perform this workflow step with the given input.
        /// </summary>
        /// <param name="input">The input patient.</param>
        /// <returns><c>true</c> in case it is allowed, otherwise <c>false</c>.</returns>
        public bool CanPerform(RegisterPatientPayload input)
        {
            // That the patient module is loaded is essential for either
            // logon or logout
            if (!_patientModuleLoaded && input.HasPatient)
            {
                return false;
            }

            // A deleted patient cannot be registered through this path, although LogonPatient
            // itself would undelete one.
            if (input.IsPatientDeleted)
            {
                return false;
            }
            
            // Logout of current patient
            if (_patientRegistrationManager.RegisteredPatient!=null && _patientRegistrationManager.RegisteredPatient.Guid == input.PatientGuid)
            {
                return true;
            }

            // Logon of new patient
            return _patientClosable.IsPatientClosable();
        }

        /// <summary>
        /// Logs on and registers a patient.
        /// </summary>
        public void LogonPatient(RegisterPatientPayload input)
        {
            if (!input.HasPatient)
            {
                return;
            }

            if (_patientRegistrationManager.RegisteredPatient!=null)
            {
                // Logging on the same patient again does nothing, so the open session is kept and
                // no save prompt appears.
                if (_patientRegistrationManager.RegisteredPatient.Guid == input.PatientGuid)
                {
                    // Patient already registered
                    return;
                }
                // This logout can set input.Cancel through the save dialog, which the check below
                // honors.
                LogoutPatient(input);
            }

            // This may also hold a Cancel value that the caller set in advance.
            if (input.Cancel)
            {
                return;
            }

            // The true argument is passed through to the patient manager; its meaning is defined
            // there.
            var patient = _patientManager.TryGetPatient(input.PatientGuid, true);
            if (patient == null)
            {
                throw new OwsElementNotFoundException(string.Format("The patient with guid={0} cannot be found.", input.PatientGuid));
            }

            if (patient.IsDeleted)
            {
                // The returned model replaces the deleted one, and only that model gets
                // registered.
                patient = _patientManager.UndeletePatient(patient);
            }

            _patientRegistrationManager.RegisterPatient(patient);
        }

        /// <summary>
        /// Logs off a patient.
        /// </summary>
        public void LogoutPatient(RegisterPatientPayload input)
        {
            try
            {
                // only save the session if there is an open session that is not saved yet.

                if (_mediaSessionManager.CurrentMediaSession!=null && !_mediaSessionManager.IsCurrentSessionSaved)
                {
                    bool cancelRequest;
                    // The true argument offers a Cancel option, letting the user abort the logout
                    // entirely.
                    SaveSession(out cancelRequest, true);
                    if (cancelRequest)
                    {
                        // A cancel leaves both the session and the patient in place; callers read
                        // the result from input.Cancel.
                        input.Cancel = true;
                        return;
                    }
                    input.Cancel = false;
                }

                if (_mediaSessionManager.CurrentMediaSession!=null)
                {
                    // The session closes even when the user declined to save, so unsaved changes
                    // are discarded.
                    _mediaSessionManager.CloseCurrentMediaSession();
                }

                // Registering null is what logs the patient off.
                _patientRegistrationManager.RegisterPatient(null);

                // Forces a collection so that the data of the closed session is released right
                // away.
                GC.Collect();
            }
            catch (LockException ex)
            {
                // A lock conflict shows an info message; unlike the CommunicationException path,
                // it does not set ErrorOccurred.
                TraceExecutionException(
                    BasicResources.InfoMessageTitle,
                    LockerDefinitions.CreateLockFailedMessage(ex.LockerValidationState, ex.BlockingLockInfos),
                    ex);
            }
            catch (CommunicationException exception)
            {
                TraceExecutionException(exception);
                // Only communication failures are reported to the caller through the payload.
                input.ErrorOccurred = true;
            }
            catch (Exception exception)
            {
                TraceExecutionException(exception);
            }
        }

        /// <summary>
        /// cancelRestore is true only when the user chose Cancel in a dialog that offered that
        /// choice.
        /// </summary>
        private void SaveSession(out bool cancelRestore, bool cancelRestoreAvailable = false)
        {
            var currentSession = _mediaSessionManager.CurrentMediaSession;
            var currentPatient = _patientRegistrationManager.RegisteredPatient;

            cancelRestore = false;

            if (currentSession == null)
            {
                return;
            }

            if (currentPatient == null)
            {
                return;
            }

            if (_mediaSessionManager.IsCurrentSessionSaved)
            {
                return;
            }

            // A session with no open workspaces is not saved; LogoutPatient then closes it without
            // a prompt.
            if (
                !_mediaSessionManager.CurrentMediaSession.OpenMediaWorkspaces.Any()
                )
            {
                return;
            }
            ((_mediaSessionManager.CurrentMediaSession.CurrentMediaWorkspace as ISidexisMediaWorkspaceModel) as IInteractionHost)?.SetInteraction(new NoSpecificInteraction());

            // in anonymous mode we always immediately save the current session
            if (currentSession.IsAnonymous)
            {
                _mediaSessionManager.SaveCurrentMediaSession();
                // Saving changes command availability, so WPF must re-query CanExecute on its
                // commands.
                CommandManager.InvalidateRequerySuggested();
                return;
            }
            
            var result = _saveSessionInteractionHandler.AskForSave(
                cancelRestoreAvailable ? SaveSessionDialogMode.Restore : SaveSessionDialogMode.SaveDiscard,
                currentPatient.Guid, currentSession.Title,false);

            // A null result from the handler counts as neither cancel nor save, so the session is
            // closed unsaved.
            if (result?.CancelRequest == true)
            {
                cancelRestore = true;
                CommandManager.InvalidateRequerySuggested();
                return;
            }

            if (result?.SaveRequest != true)
            {
                return;
            }
            _mediaSessionManager.SaveCurrentMediaSessionAs(result.Title, result.OverwriteExisting);
            CommandManager.InvalidateRequerySuggested();
        }


        #endregion

        #region Privates
        private void HandleModuleLoaderModuleInitializationReady(object sender, InitializationReadyEventArgs args)
        {
            if (args.ModuleName == PatientSelectionWorkflowStep.PatientModuleName)
            {
                _logger.Debug("Received patient module loaded event");
                _patientModuleLoaded = true;
                // The handler unsubscribes after the first match, because the module loads only
                // once.
                _moduleLoader.ModuleInitializationReady -= HandleModuleLoaderModuleInitializationReady;
                RaiseCanPerformChanged();
            }
        }

        private void RaiseCanPerformChanged()
        {
            CanPerformChanged?.Invoke(this, EventArgs.Empty);
        }

        private void TraceExecutionException(string caption, string message, Exception exception,
            [CallerMemberName] string commandMethodName = null)
        {
            _logger.Warn("An exception occurred upon execution of the method " + commandMethodName);
            _logger.Warn($"{exception.Message}, {exception.StackTrace}");
            _dialogService.ShowUserMessage(caption, message, OptionsIcon.Warning);
        }

        private void TraceExecutionException(Exception exception, [CallerMemberName] string commandMethodName = null)
        {
            TraceExecutionException(BasicResources.WarningMessageTitle,
                string.Format(BasicResources.WarningMessageOnError, exception.Message), exception, commandMethodName);
        }
        #endregion
    }
}
