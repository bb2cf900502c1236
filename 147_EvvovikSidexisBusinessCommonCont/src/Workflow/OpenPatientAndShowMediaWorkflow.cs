/*
 * Opens the patient who owns a set of media and then displays that media, as one operation built
 * from two workflow steps. CanExecute requires four things: a non-empty media list, one patient
 * GUID shared by all media, the display modules in place, and both registration and display being
 * possible. Execute runs on the UI dispatcher and rechecks CanExecute. It then performs patient
 * registration before display, checking each step just before performing it. Failures are logged,
 * not thrown to the caller.
 */
#region

using System.Linq;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;

#endregion

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
    /// <summary>
    /// Service that combines transitions to 
    /// - PatientRegistrationWorkflowStep 
    /// - DisplayMediaWorkflowStep
    /// 
    /// </summary>
    public class OpenPatientAndShowMediaWorkflow
    {
        #region Fields
        private readonly IWorkflowManager _workflowManager;

        private readonly IUIDispatcherContext _uiDispatcherContext;
        private readonly ILogger _logger;
        #endregion

        #region Constructors
        public OpenPatientAndShowMediaWorkflow(IWorkflowManager workflowManager, IUIDispatcherContext uiDispatcherContext, ILoggerService logSvc)
        {
            _uiDispatcherContext = uiDispatcherContext;
            _workflowManager = workflowManager;
            _logger = logSvc.GetLogger(GetType());
        }
        #endregion

        #region Publics

        public bool CanExecute(DisplayPayload displayPayload)
        {
            // An empty media list is rejected first, which also guarantees that the First() calls
            // below have an element to return.
            if (!displayPayload.MediaToDisplay.Any())
            {
                _logger.Debug("OpenPatientAndShowMediaWorkflow.CanExecute: displayPayload contains no media to display!");
                return false;
            }
            if (!_workflowManager.TryRetrieveWorkflowStep<DisplayMediaWorkflowStep>().CheckRequiredModules())
            {
                _logger.Debug("Execute: DisplayMediaWorkflowStep can not be performed!");
                return false;
            }
            if (!displayPayload.MediaToDisplay.First().Info.PatientGuid.HasValue)
            {
                _logger.Debug("OpenPatientAndShowMediaWorkflow.CanExecute: displayPayload has no associated patient GUID");
                return false;
            }
            var patientGuid = displayPayload.MediaToDisplay.First().Info.PatientGuid.Value;
            // Media whose PatientGuid is null also count as different, because a null nullable
            // never equals a value. For example, GUIDs G, G pass, while G, null or G, H fail.
            var hasDifferentMedia = displayPayload.MediaToDisplay.Any(media => media.Info.PatientGuid != patientGuid);
            if (hasDifferentMedia)
            {
                _logger.Debug("OpenPatientAndShowMediaWorkflow.CanExecute: there are displayPayloads with different patient GUIDs");
                return false;
            }

            // Asks the workflow manager with the same GUID that Execute will later register.
            var canRegister = _workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(new RegisterPatientPayload(patientGuid));
            if (!canRegister)
            {
                _logger.Debug("OpenPatientAndShowMediaWorkflow.CanExecute: PatientRegistrationWorkflowStep cannot be executed!");
            }
            var canDisplay = DisplayMediaWorkflowStep.CouldPerform(displayPayload);
            if (!canDisplay)
            {
                _logger.Debug("OpenPatientAndShowMediaWorkflow.CanExecute: DisplayMediaWorkflowStep cannot be executed!");
            }
            
            // Both checks have already run and logged their failures. The result is true only when
            // registration and display are both possible.
            return canRegister & canDisplay;
        }

        public void Execute(DisplayPayload displayPayload)
        {
            // All checks and transitions run inside the dispatcher invocation, so the workflow
            // steps are touched from the UI thread.
            _uiDispatcherContext.Invoke(() =>
            {
                if (!CanExecute(displayPayload))
                {
                    _logger.Debug("Execute: CanExecute() failed!");
                    return;
                }
                try
                {
                    if (!_workflowManager.TryRetrieveWorkflowStep<DisplayMediaWorkflowStep>().CheckRequiredModules())
                    {
                        _logger.Debug("Execute: DisplayMediaWorkflowStep can not be performed!");
                        return;
                    }
                    var infoPatientGuid = displayPayload.MediaToDisplay.First().Info.PatientGuid;
                    if (!infoPatientGuid.HasValue)
                    {
                        _logger.Debug("Execute: infoPatientGuid can not be null!");
                        return;
                    }
                    var registerPatientPayload = new RegisterPatientPayload(infoPatientGuid.Value);
                    if (!_workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(registerPatientPayload))
                    {
                        _logger.Debug("Execute: PatientRegistrationWorkflowStep can not be performed!");
                        return;
                    }
                    _workflowManager.PerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(registerPatientPayload);
                    // Display is checked only after registration has been performed, because
                    // registering the patient changes the state the display step sees. If this
                    // check fails, the patient stays registered and nothing is displayed.
                    if (!_workflowManager.CanPerformWorkflowStep<DisplayMediaWorkflowStep, DisplayPayload>(displayPayload))
                    {
                        _logger.Debug("Execute: DisplayMediaWorkflowStep can not be performed!");
                        return;
                    }
                    _workflowManager.PerformWorkflowStep<DisplayMediaWorkflowStep, DisplayPayload>(displayPayload);
                }
                catch (System.Exception ex)
                {
                    // Exceptions from either step are logged here and not rethrown from the
                    // dispatched action.
                    _logger.Error(ex);
                }
            });
        }
        #endregion
    }
}
