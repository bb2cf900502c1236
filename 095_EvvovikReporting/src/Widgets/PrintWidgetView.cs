/*
 * On click, this view shows the print actions from the context menu. When there is exactly one
 * item and its command can run, it executes that command directly instead. A direct run sets a
 * busy flag and subscribes to the workflow manager's active-workflow changes. Until a change
 * arrives that is not an entry into the output overview step, further direct runs are ignored. A
 * failing command undoes both at once.
 */
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Shell.Widgets.ButtonWidget;
using VelnoLin.Shell.Widgets.Contracts.ButtonWidget;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Reporting.Widgets
{
    /// <summary>
    /// Button widget that offers the available print actions.
    /// </summary>
    public sealed partial class PrintWidgetView : ButtonWidgetView
    {
        /// <summary>
        /// Guards _isExecuting and the event subscription, which both the click path and the
        /// workflow handler change.
        /// </summary>
        private readonly object _controlFlowLock;
        private readonly IWorkflowManager _workflowManager;
        private bool _isExecuting;

        /// <summary>
        /// Called when the button is clicked.
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();

            if (ContextMenu is null)
            {
                return;
            }

            ContextMenu.PlacementTarget = this;
            ContextMenu.DataContext = DataContext;

            // With two or more items the user chooses, so the menu opens and nothing runs here.
            if (ContextMenu.Items.Count > 1)
            {
                ContextMenu.IsOpen = true;
                return;
            }

            // Zero items, a non-ContextMenuItem entry, or a command that cannot run ends the click
            // without effect.
            if (ContextMenu.Items.Count != 1
                || !(ContextMenu.Items[0] is ContextMenuItem contextMenuItem)
                || !contextMenuItem.Command.CanExecute(null))
            {
                return;
            }

            var subscribed = false;
            try
            {
                lock (_controlFlowLock)
                {
                    if (_isExecuting)
                    {
                        return;
                    }

                    subscribed = true;
                    _workflowManager.ActiveWorkflowChanged += HandleWorkflowManagerActiveWorkflowChanged;
                    _isExecuting = true;
                }

                // Runs outside the lock, and the flag stays set after a normal return until the
                // workflow handler clears it.
                contextMenuItem.Command.Execute(null);
            }
            catch
            {
                if (subscribed)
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

        /// <summary>
        ///     Raises the <see cref="M:System.Windows.UIElement.PreviewMouseDoubleClick" /> routed event by double clicking the
        ///     left mouse button.
        /// </summary>
        /// <param name="e">Event arguments for the <see cref="E:System.Windows.UIElement.PreviewMouseDoubleClick" /> event.</param>
        protected override void OnMouseDoubleClick(System.Windows.Input.MouseButtonEventArgs e)
        {
            // The event is handled without calling the base, so a double click goes no further.
            e.Handled = true;
        }

        private void HandleWorkflowManagerActiveWorkflowChanged(ActiveWorkflowChangedEventArgs activeWorkflowChangedEventArgs)
        {
            // Moving from another step into OutputOverviewWorkflowStep keeps the flag and
            // subscription, while leaving it or moving between two other steps releases them.
            if (!(activeWorkflowChangedEventArgs.PreviousActiveWorkflowStep is OutputOverviewWorkflowStep)
                && activeWorkflowChangedEventArgs.ActiveWorkflowStep is OutputOverviewWorkflowStep)
            {
                return;
            }

            lock (_controlFlowLock)
            {
                _isExecuting = false;
                _workflowManager.ActiveWorkflowChanged -= HandleWorkflowManagerActiveWorkflowChanged;
            }
        }
    }
}
