using System;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Business.HomeScreen
{
    public partial class HomeScreenModel
    {
        private EventHandler _canShowHomeScreenChanged;

        /// <summary>
        /// Raised when the registration step's ability to be performed changes, since only that
        /// step decides <see cref="CanShowHomeScreen"/>. The workflow manager is listened to while
        /// there are handlers.
        /// </summary>
        public event EventHandler CanShowHomeScreenChanged
        {
            add
            {
                if (_canShowHomeScreenChanged == null)
                {
                    _workflowManager.CanPerformWorkflowStepChanged += OnCanPerformWorkflowStepChanged;
                }

                _canShowHomeScreenChanged += value;
            }
            remove
            {
                _canShowHomeScreenChanged -= value;
                if (_canShowHomeScreenChanged == null)
                {
                    _workflowManager.CanPerformWorkflowStepChanged -= OnCanPerformWorkflowStepChanged;
                }
            }
        }

        private void OnCanPerformWorkflowStepChanged(object sender, CanPerformWorkflowChangedEventArgs args)
        {
            if (args.WorkflowStep is PatientRegistrationWorkflowStep)
            {
                _canShowHomeScreenChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
