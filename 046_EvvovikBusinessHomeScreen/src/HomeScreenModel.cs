/*
 * Shows the home screen by first running the patient registration workflow step with a no-patient
 * payload, then presenting a layout view that is created lazily. If that step comes back
 * cancelled, the workflow is sent back to the step that ran before it, and no view is shown. The
 * model keeps the layout and workflow managers it is given and caches one home screen view for its
 * lifetime. It registers that view with the layout manager on every call that is not cancelled.
 */
using System;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using Evvovik.Business.HomeScreen.Contracts;
using Evvovik.Presentation.HomeScreen.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Business.HomeScreen
{
    public partial class HomeScreenModel : IHomeScreen, IHomeWorkflowStepContext
    {
        private readonly ILayoutManager _layoutManager;
        private readonly IWorkflowManager _workflowManager;
        private LayoutableView _homeScreenView;

        public HomeScreenModel(ILayoutManager layoutManager, IWorkflowManager workflowManager)
        {
            _layoutManager = layoutManager;
            _workflowManager = workflowManager;
        }

        /// <summary>
        /// True when the registration step with no patient could be performed now. ShowHomeScreen
        /// makes the same check and returns silently when it fails.
        /// </summary>
        public bool CanShowHomeScreen => _workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(RegisterPatientPayload.NoPatient);

        public void ShowHomeScreen(Guid? orderToSelect = null)
        {
            var payload = RegisterPatientPayload.NoPatient;
            if (!_workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(payload)) return;

            // Captured before the step is performed, because performing it may change what the
            // manager reports as the previous step.
            var previousWorkflowStep = _workflowManager.PreviousWorkflowStep;
            _workflowManager.PerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(payload);

            // Cancel is read after the step has run, so it reflects whatever the step did with the
            // payload.
            if (payload.Cancel)
            {
                if (_workflowManager.IsWorkflowEnabled)
                {
                    // Each listed step type is re-entered as itself. Any other non-null previous
                    // step falls back to the examination step, and a null previous step leaves the
                    // workflow where registration put it.
                    if (previousWorkflowStep?.GetType() == typeof(ExaminationWorkflowStep))
                        _workflowManager.PerformWorkflowStep<ExaminationWorkflowStep>();
                    else if (previousWorkflowStep?.GetType() == typeof(PatientSelectionWorkflowStep))
                        _workflowManager.PerformWorkflowStep<PatientSelectionWorkflowStep>();
                    else if (previousWorkflowStep?.GetType() == typeof(DeviceSelectionWorkflowStep))
                        _workflowManager.PerformWorkflowStep<DeviceSelectionWorkflowStep>();
                    else if (previousWorkflowStep?.GetType() == typeof(OutputOverviewWorkflowStep))
                        _workflowManager.PerformWorkflowStep<OutputOverviewWorkflowStep>();
                    else if (previousWorkflowStep?.GetType() == typeof(MediaSelectionWorkflowStep))
                        _workflowManager.PerformWorkflowStep<MediaSelectionWorkflowStep>();
                    else if (previousWorkflowStep?.GetType() == typeof(DisplayMediaWorkflowStep))
                        _workflowManager.PerformWorkflowStep<DisplayMediaWorkflowStep>();
                    else if (previousWorkflowStep?.GetType() == typeof(EMailExportWorkflowStep))
                        _workflowManager.PerformWorkflowStep<EMailExportWorkflowStep>();
                    else if (previousWorkflowStep?.GetType() == typeof(IndicationWorkflowStep))
                        _workflowManager.PerformWorkflowStep<IndicationWorkflowStep>();
                    else if (previousWorkflowStep != null)
                        _workflowManager.PerformWorkflowStep<ExaminationWorkflowStep>();
                }
                // Clearing the flag stops a cancellation from lingering on the payload object,
                // which matters if NoPatient hands out the same instance on a later call.
                payload.Cancel = false;
                return;
            }

            // The view and its context help are set up only once; later calls reuse the cached
            // view.
            if (_homeScreenView == null)
            {
                _homeScreenView = _layoutManager.CreateLayoutableView<IHomeScreenView, IHomeScreenViewModel, IHomeScreen>(ContextCategory.HomeScreen, this);
                _homeScreenView.RegisterContextHelp(Help.HelpFilename, Evvovik.HomeScreen.Resources.Properties.Resources.HelpTitle);
            }

            // Registered again on every call, including when the cached view is reused.
            _layoutManager.RegisterView(_homeScreenView);

            var view = (IHomeScreenView)_homeScreenView.View;
            // Open orders are refreshed first, so any requested selection applies to the refreshed
            // list.
            view.ViewModel.RefreshOpenOrdersOnPhaseChanged();
            if (orderToSelect != null)
            {
                view.ViewModel.SelectOrder(orderToSelect.Value);
            }
        }
    }
}
