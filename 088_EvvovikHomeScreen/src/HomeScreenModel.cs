/*
 * Opens the home screen through the workflow. It first asks the workflow manager whether the
 * patient-registration step may run with a no-patient payload, then performs that step, and only
 * then shows the view. If that step comes back cancelled, it tries to go back to the step that was
 * previous before the attempt. The view and its view model are built on the first successful show
 * and reused after that. Changes in whether the registration step can run are passed on through
 * CanShowHomeScreenChanged.
 */
using Evvovik.HomeScreen.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Help;
using System;

namespace Evvovik.HomeScreen
{
    public class HomeScreenModel : IHomeWorkflowStepContext
    {
        private readonly ILayoutManager _layoutManager;
        private readonly IWorkflowManager _workflowManager;
        private readonly IHelpManager _helpManager;
        /// <summary>
        /// Called at most once, on the first successful ShowHomeScreen, to build the view model
        /// that the cached view keeps.
        /// </summary>
        private readonly Func<HomeScreenViewModel> _homeScreenViewModelFactory;
        /// <summary>
        /// Stays null until the first show gets past the cancel check, and is then reused for every
        /// later show.
        /// </summary>
        private LayoutableView _homeScreenView;
        private HomeScreenViewModel _viewModel;

        public HomeScreenModel(IHelpManager helpManager,
            ILayoutManager layoutManager,
            IWorkflowManager workflowManager,
            Func<HomeScreenViewModel> homeScreenViewModelFactory
            )
        {
            _layoutManager = layoutManager;
            _workflowManager = workflowManager;
            _helpManager = helpManager;
            _homeScreenViewModelFactory = homeScreenViewModelFactory;
            // Subscribed for the model's whole lifetime, so listeners learn when CanShowHomeScreen
            // may have changed without polling it.
            _workflowManager.CanPerformWorkflowStepChanged += _workflowManager_CanPerformWorkflowStepChanged;
        }
        private void _workflowManager_CanPerformWorkflowStepChanged(object sender, CanPerformWorkflowChangedEventArgs arg)
        {
            // Changes for other workflow steps are ignored, because only the registration step
            // decides CanShowHomeScreen.
            if (arg.WorkflowStep is PatientRegistrationWorkflowStep)
            {
                RaiseCanShowHomeScreenChanged();
            }
        }
        public bool CanShowHomeScreen => this._workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(RegisterPatientPayload.NoPatient);

        public void ShowHomeScreen(Guid? orderToSelect = null)
        {
            var payload = RegisterPatientPayload.NoPatient;
            // Returns quietly when the step is not allowed, which is the same check
            // CanShowHomeScreen reports.
            if (!this._workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(payload))
            {
                return;
            }

            // Read before performing the registration step, because performing it changes which
            // step counts as previous.
            var currentStep = _workflowManager.PreviousWorkflowStep;
            _workflowManager.PerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(payload);
            // The registration step can set Cancel on the payload, which stops the home screen
            // from being shown.
            if (payload.Cancel)
            {
                if (_workflowManager.IsWorkflowEnabled)
                {
                    // Compares exact runtime types, so subclasses of these steps do not match here
                    // and fall through to the final branch.
                    if (currentStep?.GetType() == typeof(ExaminationWorkflowStep))
                    {
                        _workflowManager.PerformWorkflowStep<ExaminationWorkflowStep>();
                    }
                    else if (currentStep?.GetType() == typeof(PatientSelectionWorkflowStep))
                    {
                        _workflowManager.PerformWorkflowStep<PatientSelectionWorkflowStep>();
                    }
                    else if (currentStep?.GetType() == typeof(DeviceSelectionWorkflowStep))
                    {
                        _workflowManager.PerformWorkflowStep<DeviceSelectionWorkflowStep>();
                    }
                    else if (currentStep?.GetType() == typeof(OutputOverviewWorkflowStep))
                    {
                        _workflowManager.PerformWorkflowStep<OutputOverviewWorkflowStep>();
                    }
                    else if (currentStep?.GetType() == typeof(MediaSelectionWorkflowStep))
                    {
                        _workflowManager.PerformWorkflowStep<MediaSelectionWorkflowStep>();
                    }
                    else if (currentStep?.GetType() == typeof(DisplayMediaWorkflowStep))
                    {
                        _workflowManager.PerformWorkflowStep<DisplayMediaWorkflowStep>();
                    }
                    else if (currentStep?.GetType() == typeof(IndicationWorkflowStep))
                    {
                        _workflowManager.PerformWorkflowStep<IndicationWorkflowStep>();
                    }
                    else if (currentStep != null) //default because ExaminationWorkflowStep has several derived classes
                    {
                        _workflowManager.PerformWorkflowStep<ExaminationWorkflowStep>();
                    }
                }
                // Cleared before returning so the payload object does not keep the cancel flag if
                // it is used again.
                payload.Cancel = false;
                return;
            }

            // Lazy creation: the view model gets this model as its Model before the view wraps it,
            // and context help is registered once with the view.
            if (_homeScreenView == null)
            {
                _viewModel = _homeScreenViewModelFactory();
                _viewModel.Model = this;
                var view = new HomeScreenView(_viewModel);
                _homeScreenView = new LayoutableView(view, VelnoLin.Tools.Context.ContextCategory.HomeScreen, _helpManager, null);
                _homeScreenView.RegisterContextHelp(Evvovik.Sidexis.Business.Common.Contracts.Help.Help.HelpFilename, Resources.Properties.Resources.HelpTitle, "", Evvovik.Sidexis.Business.Common.Contracts.Help.Help.OnlineHelpUrl);
            }

            // Runs on every show, including when the view is cached, so the layout manager is
            // asked to show it each time.
            _layoutManager.RegisterView(_homeScreenView);
            // The order is selected only after the view is registered. _viewModel is set by now,
            // because it is created together with _homeScreenView.
            if (orderToSelect.HasValue)
            {
                _viewModel.SelectOrder(orderToSelect.Value);
            }
        }

        public event EventHandler CanShowHomeScreenChanged;

        protected void RaiseCanShowHomeScreenChanged()
        {
            // Uses the null-conditional call so that raising the event with no subscribers does
            // nothing.
            CanShowHomeScreenChanged?.Invoke(this, new EventArgs());
        }
    }
}
