using System;
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.UserInput;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Reporting
{
    /// <summary>
    /// Preview print workflow
    /// </summary>
    public sealed class PreviewPrintWorkflow : IPrintWorkflow
    {
        #region Attributes

        /// <summary>
        /// The event aggregator
        /// </summary>
        private readonly IOwsEventAggregator _eventAggregator;

        /// <summary>
        /// The print media model
        /// </summary>
        private readonly PrintMediaModel _printMediaModel;

        /// <summary>
        /// The layout manager
        /// </summary>
        private readonly ILayoutManager _layoutManager;

        /// <summary>
        /// The workflow manager
        /// </summary>
        private readonly IWorkflowManager _workflowManager;

        /// <summary>
        /// The user input controller
        /// </summary>
        private readonly IUserInputController _userInputController;

        /// <summary>
        /// The help manager
        /// </summary>
        private readonly IHelpManager _helpManager;

        /// <summary>
        /// The show current workspace workflow
        /// </summary>
        private readonly ShowCurrentWorkspaceWorkflow _showCurrentWorkspaceWorkflow;

        /// <summary>
        /// The print media view
        /// </summary>
        private LayoutableView _printMediaView;

        #endregion

        #region Implementation of interface IPrintWorkflow

        /// <summary>
        /// Starts the specified print object.
        /// </summary>
        /// <param name="printObject">The print object.</param>
        public void Start(object printObject)
        {
            // Input stays locked for the whole check and start sequence, including the early
            // return when no printer exists, and is released when the using block ends.
            using (_userInputController.LockWithProgress())
            {
                #region Check for any printer

                // Without a printer the print job is never started and no view is registered, so
                // neither cleanup path can run afterwards.
                if (_printMediaModel.AvailablePrinters.IsNullOrEmpty())
                {
                    // Show message
                    _eventAggregator.GetEvent<VelnoLin.Business.Model.Contracts.Events.ConfirmMessageEvent>().Publish(
                        new VelnoLin.Business.Model.Contracts.Events.ConfirmMessage(
                            Resources.Properties.Resources.PrintError_NoPrinter,
                            null,
                            false));

                    // Nothing more to do without printer
                    return;
                }

                #endregion

                // Start print workflow
                _printMediaModel.Start(printObject, OnPrintFinished);

                // Show print preview
                ActivateOutputPhaseAndShowPrintPreview();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Finishes this instance.
        /// </summary>
        /// <param name="isPrintCleanUp">if set to <c>true</c> [is print clean up].</param>
        private void Finish(bool isPrintCleanUp)
        {
            // Unsubscribing first stops a later workspace change from running Finish a second time
            // after cleanup has already begun.
            _eventAggregator.GetEvent<VelnoLin.Shell.Contracts.Layout.LayoutEvents.WorkspaceChangedEvent>().Unsubscribe(
                OnUiWorkspaceChanged);

            TryUnregisterPrintMediaView();
            // After printing ends the user is returned to the current workspace; after leaving by
            // switching workspace only the model state is cleaned up, because the user has already
            // moved away.
            if (isPrintCleanUp)
            {
                _showCurrentWorkspaceWorkflow.TryExecute();
            }
            else
            {
                _printMediaModel.CleanupState();
            }
        }

        /// <summary>
        /// Activates the output phase and shows print preview.
        /// </summary>
        private void ActivateOutputPhaseAndShowPrintPreview()
        {
            // Any view left from an earlier start is removed first, so only one print preview is
            // registered at a time.
            TryUnregisterPrintMediaView();
            _printMediaView = CreateView();
            _layoutManager.TryRegisterView(_printMediaView);
            // If the output step cannot be entered, the view just registered is removed again and
            // no workspace subscription is made, so Finish is never reached through a workspace
            // change.
            if (!_workflowManager.CanPerformWorkflowStep<OutputOverviewWorkflowStep>())
            {
                TryUnregisterPrintMediaView();
                return;
            }

            _workflowManager.PerformWorkflowStep<OutputOverviewWorkflowStep>();
            // Registration is repeated after the workflow step, which may change the layout.
            _layoutManager.TryRegisterView(_printMediaView);

            // The subscription is made last, after the step change, so workspace changes raised
            // while the step is performed do not end the preview.
            _eventAggregator.GetEvent<VelnoLin.Shell.Contracts.Layout.LayoutEvents.WorkspaceChangedEvent>().Subscribe(
                OnUiWorkspaceChanged,
                OwsThreadOption.PublisherThread);
        }

        /// <summary>
        /// Tries the unregister print media view.
        /// </summary>
        private void TryUnregisterPrintMediaView()
        {
            // The field is cleared before the layout manager is called, so a call made again
            // during unregistration finds null and returns.
            var printMediaView = _printMediaView;
            {
                if (printMediaView == null)
                {
                    return;
                }
                _printMediaView = null;
            }
            _layoutManager.TryUnregisterView(printMediaView);
        }

        /// <summary>
        /// Creates the view.
        /// </summary>
        /// <returns></returns>
        private LayoutableView CreateView()
        {
            var view = new PrintMediaView();
            view.ViewModel = new PrintMediaViewModel { Model = _printMediaModel };

            var layoutableView = new LayoutableView(
                view,
                ContextCategory.PrintMedia,
                _helpManager,
                VelnoLin.Resources.Properties.BasicResources.Print);
            // The empty string is passed through unchanged as the third help argument.
            layoutableView.RegisterContextHelp(
                Help.HelpFilename,
                Resources.Properties.Resources.HelpTitle,
                "",
                Help.OnlineHelpUrl);

            return layoutableView;
        }

        /// <summary>
        /// Called when the user interface workspace changed.
        /// </summary>
        /// <param name="layoutableView">The layoutable view.</param>
        private void OnUiWorkspaceChanged(LayoutableView layoutableView)
        {
            // Activating the print preview itself also raises this event and must not end the
            // preview.
            if (layoutableView == _printMediaView)
            {
                return;
            }

            Finish(false);
        }

        /// <summary>
        /// Called when the print workflow has finished.
        /// </summary>
        private void OnPrintFinished()
        {
            Finish(true);
        }

        #endregion
    }
}
