/*
 * A print button view that, on click, shows its context menu of print actions when there are
 * several, or runs the only action directly when there is one. A direct run sets a busy flag under
 * a lock and subscribes to workflow changes. Further clicks are ignored until a workflow change
 * clears the flag and unsubscribes, or until the command throws.
 */
using System.Windows.Input;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Shell.Widgets.ButtonWidget;

namespace Evvovik.Presentation.Reporting.Widgets
{
  public sealed class PrintWidgetView : ButtonWidgetView
  {
    private readonly IWorkflowManager _workflowManager;
    /// <summary>
    /// True from a direct single-item run until HandleWorkflowManagerActiveWorkflowChanged or the
    /// catch block resets it. It is read and written only under _controlFlowLock.
    /// </summary>
    private bool _isExecuting;
    private readonly object _controlFlowLock = new object();

    public PrintWidgetView(IWorkflowManager workflowManager)
    {
      Assertion.NotNull(workflowManager, () => workflowManager);
      _workflowManager = workflowManager;
    }

    protected override void OnClick()
    {
      base.OnClick();

      if (ContextMenu == null)
        return;

      ContextMenu.PlacementTarget = this;
      ContextMenu.DataContext = DataContext;

      // With two or more items the user must choose, so the menu is only opened and nothing is
      // run.
      if (ContextMenu.Items.Count > 1)
      {
        ContextMenu.IsOpen = true;
        return;
      }

      if (ContextMenu.Items.Count == 1)
      {
        var contextMenuItem = ContextMenu.Items[0] as ContextMenuItem;
        if (contextMenuItem == null)
          return;

        if (!contextMenuItem.Command.CanExecute(null))
          return;

        // Records whether the handler was attached, so the catch block detaches it only when this
        // call attached it.
        var workflowManagerObserved = false;

        try
        {
          lock (_controlFlowLock)
          {
            // A second click while the previous run has not finished returns here, which avoids
            // starting the command twice.
            if (_isExecuting)
            {
              return;
            }

            workflowManagerObserved = true;
            _workflowManager.ActiveWorkflowChanged += HandleWorkflowManagerActiveWorkflowChanged;
            _isExecuting = true;
          }

          contextMenuItem.Command.Execute(null);
        }
        catch
        {
          if (workflowManagerObserved)
          {
            lock (_controlFlowLock)
            {
              _isExecuting = false;
              _workflowManager.ActiveWorkflowChanged -= HandleWorkflowManagerActiveWorkflowChanged;
            }
          }
          throw;
        }
      }
    }

    protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
    {
      e.Handled = true;
    }

    private void HandleWorkflowManagerActiveWorkflowChanged(ActiveWorkflowChangedEventArgs activeWorkflowChangedEventArgs)
    {
      // The flag is cleared when leaving the output overview step, or when the new step is not
      // that step. For example, a change from some other step into OutputOverviewWorkflowStep
      // keeps the flag set. A later change away from it clears the flag.
      if (activeWorkflowChangedEventArgs.PreviousActiveWorkflowStep is OutputOverviewWorkflowStep || 
          !(activeWorkflowChangedEventArgs.ActiveWorkflowStep is OutputOverviewWorkflowStep))
      {
        lock (_controlFlowLock)
        {
          _isExecuting = false;
          _workflowManager.ActiveWorkflowChanged -= HandleWorkflowManagerActiveWorkflowChanged;
        }
      }
    }
  }
}
