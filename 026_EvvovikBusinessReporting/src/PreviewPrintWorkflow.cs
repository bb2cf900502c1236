/*
 * Runs a print preview for an object and tears it down when printing finishes or the workspace
 * changes away from the preview. Start checks for printers first; with none it publishes a confirm
 * message and stops. Otherwise it starts the print media model with Finish as its completion
 * callback, registers a preview view, performs the output overview step and subscribes to
 * workspace changes. _printMediaView holds the current preview view, and both Finish paths
 * unregister it, unsubscribe and clean up model state.
 */
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Presentation.Printing.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Presentation.Reporting.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using System;
using VelnoLin.Resources.Properties;


namespace Evvovik.Business.Reporting
{
  public sealed class PreviewPrintWorkflow : IPrintWorkflow
  {
    #region Members

    #region Injected

    private readonly IOwsEventAggregator _eventAggregator;
    private readonly IPrintMediaModel _printMediaModel;
    private readonly ILayoutManager _layoutManager;
    private readonly IWorkflowManager _workflowManager;
    private readonly IUserInputController _userInputController;
    private readonly ShowCurrentWorkspaceWorkflow _showCurrentWorkspaceWorkflow;

    #endregion Injected

    private LayoutableView _printMediaView;

    #endregion Members

    #region Constructor

    public PreviewPrintWorkflow(IOwsEventAggregator eventAggregator, IPrintMediaModel printMediaModel, ILayoutManager layoutManager, IWorkflowManager workflowManager,
      IUserInputController userInputController, ShowCurrentWorkspaceWorkflow showCurrentWorkspaceWorkflow)
    {
      _eventAggregator = eventAggregator;
      _printMediaModel = printMediaModel;
      _layoutManager = layoutManager;
      _workflowManager = workflowManager;
      _userInputController = userInputController;
      _showCurrentWorkspaceWorkflow = showCurrentWorkspaceWorkflow;
    }

    #endregion Constructor

    #region IPrintWorkflow

    public void Start(object printObject)
    {
      // The input lock is released when the using block ends, including on the early return for
      // missing printers.
      using (_userInputController.LockWithProgress())
      {
        if (_printMediaModel.AvailablePrinters.IsNullOrEmpty())
        {
          _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(Evvovik.Reporting.Resources.Properties.Resources.PrintError_NoPrinter));
          return;
        }

        // The parameterless Finish is the model's completion callback and runs cleanup with
        // isPrintCleanUp set to true.
        _printMediaModel.Start(printObject, Finish);
        ActivateOutputPhaseAndShowPrintPreview();
      }
    }

    #endregion IPrintWorkflow

    #region Private

    private void Finish()
    {
      Finish(true);
    }

    /// <summary>
    /// isPrintCleanUp is false only when called from OnUiWorkspaceChanged. In that case
    /// ShowCurrentWorkspaceWorkflow is skipped, while unregistering, unsubscribing and CleanupState
    /// run on both paths.
    /// </summary>
    private void Finish(bool isPrintCleanUp)
    {
      TryUnregisterPrintMediaView();
      _eventAggregator.GetEvent<LayoutEvents.WorkspaceChangedEvent>().Unsubscribe(OnUiWorkspaceChanged);
      if (isPrintCleanUp)
      {
        _showCurrentWorkspaceWorkflow.TryExecute();
      }
      _printMediaModel.CleanupState();
    }

    private void ActivateOutputPhaseAndShowPrintPreview()
    {
      // Drops any preview view left from an earlier Start before a new one is created.
      TryUnregisterPrintMediaView();

      _printMediaView = CreateView();

      _layoutManager.TryRegisterView(_printMediaView);

      // If the output overview step is not allowed, the just-registered view is removed and no
      // workspace subscription is made.
      if (!_workflowManager.CanPerformWorkflowStep<OutputOverviewWorkflowStep>())
      {
        TryUnregisterPrintMediaView();
        return;
      }
      _workflowManager.PerformWorkflowStep<OutputOverviewWorkflowStep>();

      // The view is registered a second time after the workflow step has been performed.
      _layoutManager.TryRegisterView(_printMediaView);

      // Subscribed last and delivered on the UI thread. Finish removes this subscription.
      _eventAggregator.GetEvent<LayoutEvents.WorkspaceChangedEvent>().Subscribe(OnUiWorkspaceChanged, OwsThreadOption.UIThread);
    }

    private void TryUnregisterPrintMediaView()
    {
      // The field is cleared before unregistering, so a repeated call finds null and does nothing.
      var printMediaView = _printMediaView;
      _printMediaView = null;
      if (printMediaView != null)
      {
        _layoutManager.TryUnregisterView(printMediaView);
      }
    }

    private LayoutableView CreateView()
    {
      var layoutableView = _layoutManager.CreateLayoutableView<IPrintMediaView, IPrintMediaViewModel, IPrintMediaModel>(ContextCategory.Processing, _printMediaModel, BasicResources.Print);
      layoutableView.RegisterContextHelp(Help.HelpFilename, Evvovik.Reporting.Resources.Properties.Resources.HelpTitle, Help.PrintMediaPreviewHelpTopic);
      return layoutableView;
    }

    private void OnUiWorkspaceChanged(LayoutableView layoutableView)
    {
      // Any workspace change to a different view ends the preview without restoring the workspace,
      // including when _printMediaView is already null.
      if (layoutableView != _printMediaView)
      {
        Finish(false);
      }
    }

    #endregion Private
  }
}
